/*
 * Escapes the five XML special characters in a string as entity references.
 */
using System;

namespace Talrotro.Util
{
	/// <summary>
	/// 
	/// This is the simple utility class to 
	/// provide some utility functions
	/// 
	/// </summary>

    public class XmlUtility
    {
        /// <summary>
        /// Returns a string with illegal xml characters quoted
        /// </summary>
        public string FixIllegalCharacters(string str)
        {
            // Ampersands go first. If they were replaced later, the entities already written would
            // be escaped again, turning < into &amp;lt;.
            return(str.Replace("&", "&amp;")
                      .Replace("<", "&lt;")
                      .Replace(">", "&gt;")
                      .Replace("\"", "&quot;")
                      .Replace("'", "&apos;"));
        }
    }
}
