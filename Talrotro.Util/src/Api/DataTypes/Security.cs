/*
 * Parses a space-separated security string such as "ABC XY Equity", with optional overrides after
 * '?', into an uppercased ticker, a market sector and a qualifier. From these it builds FullName
 * ("ABC XY EQUITY TICKERX") and a resolved name that appends the overrides. The resolved name
 * alone drives equality, hashing and ordering. Validate repeats the parsing rules without
 * throwing, and the Serialize methods write the parsed parts to a byte stream, a
 * NetworkOrderWriter or XML.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Talrotro.Util.Api.DataTypes
{
  [DefaultProperty("Ticker")]
  [DesignTimeVisible(false)]
  [TypeConverter(typeof (SecurityTypeConverter))]
  public sealed class Security : IComparable
  {
    private string _securityFullName = "";
    private string _securityName = "";
    private string _ticker = "";
    private string _overrides = "";
    private string _resolvedSecurityFullName = "";
    private byte[] _nullByte;
    private MARKETSECTOR _marketSector = MARKETSECTOR.Equity;
    private QUALIFIER _qualifier = QUALIFIER.TICKERX;
    private readonly bool _hasOverrides;
    private StringBuilder _marketSectorStrBuilder;

    public Security(string securityName)
    {
      // Only the text before the first '?' is parsed as the name, and the text between the first
      // and second '?' becomes the overrides; for "ABC Equity?x=1" the overrides are "x=1".
      string[] strArray = securityName.Split('?');
      if (strArray.Length != 0)
        securityName = strArray[0];
      if (strArray.Length > 1)
      {
        this._overrides = strArray[1];
        if (this._overrides != "")
          this._hasOverrides = true;
      }
      else
        this._hasOverrides = false;
      this.InitializeSecurity(securityName);
    }

    public bool HasOverrides => this._hasOverrides;

    public static bool Validate(string securityName)
    {
      MARKETSECTOR marketsector = MARKETSECTOR.Equity;
      securityName = securityName.Trim();
      string[] strArray = securityName.Split(' ');
      // Fewer than two tokens, or a first token starting with "#N/A", fails at once.
      if (strArray.Length < 2 || strArray[0].StartsWith("#N/A"))
        return false;
      string tickerText = "";
      bool sectorFound = false;
      bool qualifierFound = false;
      string[] qualifierNames = Enum.GetNames(typeof (QUALIFIER));
      for (int index = 0; index < qualifierNames.Length; ++index)
        qualifierNames[index] = qualifierNames[index].ToUpper(CultureInfo.InvariantCulture).Trim();
      string[] sectorNames = Enum.GetNames(typeof (MARKETSECTOR));
      for (int index = 0; index < sectorNames.Length; ++index)
      {
        // Enum names cannot contain '-', so M_Mkt is matched in its textual form "M-Mkt".
        if (sectorNames[index] == "M_Mkt")
          sectorNames[index] = "M-Mkt";
        sectorNames[index] = sectorNames[index].ToUpper(CultureInfo.InvariantCulture).Trim();
      }
      // Consecutive spaces produce empty tokens; these are removed so that position checks against
      // the last index see only real words.
      int blankCount = 0;
      ArrayList arrayList = new ArrayList(strArray);
      foreach (string strA in arrayList)
      {
        if (strA.Trim() == "")
          ++blankCount;
      }
      for (int index = 0; index < blankCount; ++index)
        arrayList.Remove("");
      strArray = (string[]) arrayList.ToArray(typeof (string));
      for (int index = 0; index < strArray.Length; ++index)
      {
        string upper = strArray[index].ToUpper(CultureInfo.InvariantCulture).Trim();
        // A sector word counts only as the last token, or as the second-to-last token when the
        // last one is a qualifier. In "ABC Equity TICKERX", Equity is at index 1 (length minus 2)
        // and TICKERX is a qualifier, so the sector is taken; a sector word earlier in the string
        // becomes part of the ticker.
        if (Array.IndexOf<string>(sectorNames, upper) != -1 && (index == strArray.Length - 1 || Array.IndexOf<string>(qualifierNames, strArray[strArray.Length - 1].ToUpper(CultureInfo.InvariantCulture).Trim()) != -1 && index == strArray.Length - 2))
        {
          if (upper == "M-MKT")
            upper = "M_MKT";
          marketsector = (MARKETSECTOR) Enum.Parse(typeof (MARKETSECTOR), upper, true);
          sectorFound = true;
        }
        else if (Array.IndexOf<string>(qualifierNames, upper) != -1 && index == strArray.Length - 1)
        {
          QUALIFIER qualifier = (QUALIFIER) Enum.Parse(typeof (QUALIFIER), upper, true);
          qualifierFound = true;
        }
        else
        {
          tickerText += strArray[index];
          tickerText += " ";
        }
      }
      // Needs a ticker and at least one of sector or qualifier; with only a qualifier, the sector
      // stays Equity.
      if (tickerText == string.Empty || !sectorFound && !qualifierFound)
        return false;
      string sectorText = marketsector != MARKETSECTOR.M_Mkt ? marketsector.ToString() : "M-Mkt";
      // Same 65-character cap UpdateSecurityName enforces; tickerText still carries its trailing space,
      // so this check is one stricter than the constructor's.
      return tickerText.Length + sectorText.Length + 1 <= 65;
    }

    /// <summary>
    /// Throws ArgumentException for the same inputs that Validate rejects, apart from the "#N/A"
    /// check. A sector or qualifier that is not found keeps its current value, which on a repeated
    /// call is the previous parse's value.
    /// </summary>
    public void InitializeSecurity(string securityName)
    {
      this._securityName = securityName;
      securityName = securityName.Trim();
      // This single zero byte is the terminator that SerializeNormalizedSecurityName writes.
      this._nullByte = new byte[1];
      string[] strArray = securityName.Split(' ');
      if (strArray.Length < 2)
        throw new ArgumentException("Invalid security name", this._securityName);
      string tickerText = "";
      bool sectorFound = false;
      bool qualifierFound = false;
      string[] qualifierNames = Enum.GetNames(typeof (QUALIFIER));
      for (int index = 0; index < qualifierNames.Length; ++index)
        qualifierNames[index] = qualifierNames[index].ToUpper(CultureInfo.InvariantCulture).Trim();
      string[] sectorNames = Enum.GetNames(typeof (MARKETSECTOR));
      for (int index = 0; index < sectorNames.Length; ++index)
      {
        if (sectorNames[index] == "M_Mkt")
          sectorNames[index] = "M-Mkt";
        sectorNames[index] = sectorNames[index].ToUpper(CultureInfo.InvariantCulture).Trim();
      }
      // Builds the sector text from the current sector first, so it exists even when no sector
      // token is found.
      this.InternalSetMarketSectorString();
      int blankCount = 0;
      ArrayList arrayList = new ArrayList(strArray);
      foreach (string strA in arrayList)
      {
        if (strA.Trim() == "")
          ++blankCount;
      }
      for (int index = 0; index < blankCount; ++index)
        arrayList.Remove("");
      strArray = (string[]) arrayList.ToArray(typeof (string));
      for (int index = 0; index < strArray.Length; ++index)
      {
        string upper = strArray[index].ToUpper(CultureInfo.InvariantCulture).Trim();
        if (Array.IndexOf<string>(sectorNames, upper) != -1 && (index == strArray.Length - 1 || Array.IndexOf<string>(qualifierNames, strArray[strArray.Length - 1].ToUpper(CultureInfo.InvariantCulture).Trim()) != -1 && index == strArray.Length - 2))
        {
          if (upper == "M-MKT")
            upper = "M_MKT";
          this._marketSector = (MARKETSECTOR) Enum.Parse(typeof (MARKETSECTOR), upper, true);
          // The sector text must be rebuilt after the sector changes, because UpdateSecurityName
          // and DisplayName read the builder, not the enum.
          this.InternalSetMarketSectorString();
          sectorFound = true;
        }
        else if (Array.IndexOf<string>(qualifierNames, upper) != -1 && index == strArray.Length - 1)
        {
          this._qualifier = (QUALIFIER) Enum.Parse(typeof (QUALIFIER), upper, true);
          qualifierFound = true;
        }
        else
        {
          tickerText += strArray[index];
          tickerText += " ";
        }
      }
      if (tickerText == string.Empty)
        throw new ArgumentException("Invalid security name", this._securityName);
      if (!sectorFound && !qualifierFound)
        throw new ArgumentException("Invalid security name", this._securityName);
      this._ticker = tickerText.Trim().ToUpper(CultureInfo.InvariantCulture);
      // Also enforces the 65-character limit, so an overlong ticker throws here after the fields
      // have been set.
      this.UpdateSecurityName();
    }

    /// <summary>
    /// Hashes the same resolved name that Equals compares, so equal securities hash alike.
    /// </summary>
    public override int GetHashCode() => this._resolvedSecurityFullName.GetHashCode();

    public override bool Equals(object obj)
    {
      if (!(obj is Security security))
        return false;
      return this._resolvedSecurityFullName.Length == security._resolvedSecurityFullName.Length && this._resolvedSecurityFullName.Equals(security._resolvedSecurityFullName);
    }

    public bool Equals(Security security)
    {
      // Calling == on null goes through object.Equals, which returns false for a non-null argument
      // without calling back into this method.
      return !(security == null) && this._resolvedSecurityFullName.Length == security._resolvedSecurityFullName.Length && this._resolvedSecurityFullName.Equals(security._resolvedSecurityFullName);
    }

    /// <summary>
    /// object.Equals handles null on either side, then calls the Equals(object) override.
    /// </summary>
    public static bool operator ==(Security a1, Security a2) => object.Equals(a1, a2);

    public static bool operator !=(Security a1, Security a2) => !(a1 == a2);

    public int CompareTo(object obj)
    {
      if (obj is Security)
        return string.Compare(this._resolvedSecurityFullName, ((Security) obj)._resolvedSecurityFullName, true);
      if (obj is string)
        return string.Compare(this._resolvedSecurityFullName, obj.ToString(), true);
      throw new ArgumentException("Attempting to sort object that is not a Security or string");
    }

    /// <summary>
    /// No overrides are set here, and the empty name is replaced by the ticker in
    /// UpdateSecurityName.
    /// </summary>
    public Security(string ticker, MARKETSECTOR marketSector, QUALIFIER qualifier)
    {
      this._ticker = ticker.Trim().ToUpper(CultureInfo.InvariantCulture);
      this._marketSector = marketSector;
      this.InternalSetMarketSectorString();
      this._qualifier = qualifier;
      this._nullByte = new byte[1];
      this.UpdateSecurityName();
    }

    [RefreshProperties(RefreshProperties.All)]
    public string Ticker => this._ticker;

    public string FullName => this._securityFullName;

    public string ResolvedSecurityFullName => this._resolvedSecurityFullName;

    public string Name => this._securityName;

    [DefaultValue(MARKETSECTOR.Equity)]
    [RefreshProperties(RefreshProperties.All)]
    public MARKETSECTOR MarketSector => this._marketSector;

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(QUALIFIER.TICKERX)]
    public QUALIFIER Qualifier => this._qualifier;

    public override string ToString() => this.FullName;

    public int SerializeNormalizedSecurityName(Stream stream)
    {
      // Non-ASCII characters encode as '?'. At most 31 bytes of the name are written, followed by
      // the zero terminator, so at most 32 bytes go to the stream.
      byte[] bytes = Encoding.ASCII.GetBytes(this.Ticker + " " + this.GetMarketSectorString());
      stream.Write(bytes, 0, bytes.Length > 31 ? 31 : bytes.Length);
      stream.Write(this._nullByte, 0, this._nullByte.Length);
      return bytes.Length + 1;
    }

    /// <summary>
    /// Writes the qualifier's numeric enum value through the BinaryWriter int overload, then
    /// flushes.
    /// </summary>
    public void SerializeQualifier(NetworkOrderWriter writer)
    {
      ((BinaryWriter) writer).Write((int) this.Qualifier);
      writer.Flush();
    }

    public string GetMarketSectorString() => this._marketSectorStrBuilder.ToString();

    /// <summary>
    /// M_Mkt is shown as "M-Mkt"; every other sector uses its enum name in its original case.
    /// </summary>
    private void InternalSetMarketSectorString() => this._marketSectorStrBuilder = new StringBuilder(this.MarketSector == MARKETSECTOR.M_Mkt ? "M-Mkt" : this.MarketSector.ToString());

    private void UpdateSecurityName()
    {
      this._securityFullName = string.Format("{0} {1} {2}", this.Ticker, this._marketSectorStrBuilder, this.Qualifier).Trim().ToUpper(CultureInfo.InvariantCulture);
      // Overrides are appended with no separator: "ABC EQUITY TICKERX" plus "x=1" gives "ABC
      // EQUITY TICKERXX=1".
      this._resolvedSecurityFullName = this._securityFullName + this._overrides.Trim().ToUpper(CultureInfo.InvariantCulture);
      if (this.Ticker.Length + this._marketSectorStrBuilder.Length + 1 > 65)
        throw new ArgumentException("Invalid security specified");
      // A name that was supplied is kept; otherwise the ticker serves as the name.
      if (this._securityName.Length != 0)
        return;
      this._securityName = this.Ticker;
    }

    public void SerializeToXml(XmlTextWriter writer)
    {
      writer.WriteStartElement("Security");
      // Writes FullName, so any overrides are left out of the XML.
      writer.WriteAttributeString("name", this._securityFullName);
      writer.WriteEndElement();
    }

    public string DisplayName
    {
      get
      {
        if (this.Ticker == null)
          return null;
        // Leaves out the qualifier and keeps the sector's original case, for example "ABC Equity".
        return this._marketSectorStrBuilder.Length != 0 ? string.Format("{0} {1}", this.Ticker, this._marketSectorStrBuilder) : this.Ticker;
      }
    }
  }
}
