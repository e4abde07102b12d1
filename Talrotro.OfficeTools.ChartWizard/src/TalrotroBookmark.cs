/*
 * Parses the macro's bookmark answer into TalrotroBookmark objects whose ToString shows the held
 * value, so a combo box lists them by security.
 */
using System;
using System.Collections.Generic;

namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>A Talrotro bookmark (a content control holding a security) of a Word document.</summary>
    public class TalrotroBookmark
    {
        public string ContentControlID { get; set; }
        public string ContentControlTitle { get; set; }
        public string ContentControlValue { get; set; }

        public override string ToString()
        {
            return ContentControlValue;
        }
    }

    /// <summary>
    /// Reads the bookmarks the GetTalrotroBookmarks macro answers: records "id;title;value" separated by '|'.
    /// </summary>
    public static class TalrotroBookmarksParser
    {
        public static List<TalrotroBookmark> ParseTalrotroBookmarks(string bookmarks)
        {
            List<TalrotroBookmark> list = new List<TalrotroBookmark>();
            // Null is read as empty, and empty records between consecutive separators are skipped.
            foreach (string record in (bookmarks ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = record.Split(';');
                // Records with fewer than three fields are dropped silently.
                if (parts.Length < 3)
                    continue;
                list.Add(new TalrotroBookmark
                {
                    ContentControlID = parts[0],
                    ContentControlTitle = parts[1],
                    ContentControlValue = string.Join(";", parts, 2, parts.Length - 2)
                });
            }
            // When no record is valid the result is null, not an empty list;
            // SecurityPickerControl.SetTalrotroBookmarks then hides its combo box.
            return list.Count == 0 ? null : list;
        }
    }
}
