/*
 * Value type for an EAN-13 barcode, split into a 2-character country part, 10 data characters and
 * a check digit. It can be built from a full 13-digit code, which is checked with
 * ComputeCheckDigit, or from country and data parts, in which case the check digit is computed.
 * Both constructors then build Glyphs, a 14-character string whose characters are offsets into
 * several character ranges. Equality, hashing and ToString use Codebar. The ordering operators
 * compare the first 12 characters, and GetNext yields the code with the data part raised by one.
 */
using System;
using System.Text;

namespace SOLRELIO.Sys.Special
{
    public struct Ean13
    {
        #region MEMBERS
        /// <summary>
        /// Built from null, so every part is an empty string and Codebar is "".
        /// </summary>
        private static Ean13 _empty = new Ean13(null);
        #endregion

        #region PROPERTIES
        public static Ean13 Empty {
            get { return _empty; }
        }
        public string Country { get; private set; }
        public string Data { get; private set; }
        public string CheckDigit { get; private set; }
        public string Glyphs { get; private set; }
        #endregion

        #region CALCULATED PROPERTIES
        /// <summary>
        /// The ?? only matters for a default(Ean13). Concatenating null Data or CheckDigit still
        /// gives "", so Codebar is never null.
        /// </summary>
        public string CountryData { 
            get { return (this.Country ?? string.Empty) + this.Data; }
        }
        public string Codebar { 
            get { return (this.Country ?? string.Empty) + this.Data + this.CheckDigit; }
        }
        public string NextData {
            get { return this.GetNextData(); }
        }
        public string NextCountryData {
            get { return (this.Country ?? string.Empty) + this.NextData; }
        }
        public bool IsValid { get; set; }
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Assigning this = new Ean13() first sets every field, so the struct's property setters
        /// can be used afterwards. Null or empty input gives an empty value, like Empty. Any other
        /// input must be 13 characters with a matching check digit, or an ArgumentException is
        /// thrown.
        /// </summary>
        public Ean13(string codebar) {
            // Init
            this = new Ean13();
            
            // Handle empty
            if (string.IsNullOrEmpty(codebar)) {
                this.ClearData();
                return;
            } 
                
            // Check for right codebar
            if (!IsValidEan13(codebar)) {
                throw new ArgumentException(string.Format("'{0}' is not a valid EAN 13", codebar));
            }
                
            this.Country = CountryOf(codebar);
            this.Data = DataOf(codebar);
            this.CheckDigit = CheckDigitOf(codebar);
            this.Glyphs = ComposeGlyphs(this.Codebar);
        }

        /// <summary>
        /// Only the lengths are checked here. For example ("12", "3456789012") gets the check digit
        /// 8 and the Codebar "1234567890128".
        /// </summary>
        public Ean13(string country, string data) {
            // Init
            this = new Ean13();

            // Handle country
            if (string.IsNullOrEmpty(country) || country.Length != 2) {
                throw new ArgumentException("Country must be a string of 2 characters");
            }
            // Handle data
            if (string.IsNullOrEmpty(data) || data.Length != 10) {
                throw new ArgumentException("Data must be a string of 10 characters");
            }

            this.Country = country;
            this.Data = data;
            this.CheckDigit = ComputeCheckDigit(this.CountryData);
            this.Glyphs = ComposeGlyphs(this.Codebar);
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Validates before constructing, so an invalid string returns false with Empty instead of
        /// throwing. Null or empty text also returns false.
        /// </summary>
        public static bool TryParse(string text, out Ean13 result) {
            if (IsValidEan13(text)) {
                result = new Ean13(text);
                return true;
            }
            else {
                result = Ean13.Empty;
                return false;
            }
        }

        /// <summary>
        /// The text must be 13 characters, and the digit computed from its first 12 must equal its
        /// 13th. So "1234567890128" passes, while "1234567890127" fails.
        /// </summary>
        public static bool IsValidEan13(string text) {
            if (string.IsNullOrEmpty(text)) return false;
            return 
                text.Length == 13 && 
                ComputeCheckDigit(text) == CheckDigitOf(text);
        }

        public bool IsEmpty() {
            return string.IsNullOrEmpty(this.Codebar);
        }

        /// <summary>
        /// Keeps the country and recomputes the check digit. On an empty value, NextData already
        /// throws because long.Parse gets "".
        /// </summary>
        public Ean13 GetNext() {
            return new Ean13(this.Country, this.NextData);
        }
        #endregion

        #region PUBLIC OPERATORS
        public static bool operator ==(Ean13 e1, Ean13 e2) {
            return e1.Equals(e2);
        }
        public static bool operator !=(Ean13 e1, Ean13 e2) {
            return !e1.Equals(e2);
        }
        /// <summary>
        /// These operators compare the first 12 characters as strings and ignore the check digit.
        /// For equal-length digit strings this follows numeric order.
        /// </summary>
        public static bool operator >(Ean13 e1, Ean13 e2) {
            return e1.CountryData.CompareTo(e2.CountryData) > 0;
        }
        public static bool operator >=(Ean13 e1, Ean13 e2) {
            return e1.CountryData.CompareTo(e2.CountryData) >= 0;
        }
        public static bool operator <(Ean13 e1, Ean13 e2) {
            return e1.CountryData.CompareTo(e2.CountryData) < 0;
        }
        public static bool operator <=(Ean13 e1, Ean13 e2) {
            return e1.CountryData.CompareTo(e2.CountryData) <= 0;
        }
        #endregion

        #region OVERRIDES
        public override string ToString() {
            return this.Codebar;
        }
        public override bool Equals(object obj) {
            if (obj is Ean13 e) {
                return e.Codebar == this.Codebar;
            }
            else {
                return false;
            }
        }
        public override int GetHashCode() {
            return this.Codebar.GetHashCode();
        }
        #endregion

        #region PRIVATE METHODS
        private void ClearData() {
            this.Country = string.Empty;
            this.Data = string.Empty;
            this.CheckDigit = string.Empty;
            this.Glyphs = string.Empty;
        }

        /// <summary>
        /// Parses Data as a number, adds one and pads the result back to 10 digits, so "0000000099"
        /// becomes "0000000100". It throws OverflowException past 9999999999 so the data part stays
        /// 10 digits.
        /// </summary>
        private string GetNextData() {
            long precedent = long.Parse(this.Data ?? string.Empty);
            long next = precedent + 1;
            if (next > 9999999999) {
                throw new OverflowException("Codebar data value Overflow");
            }
            return string.Format("{0:0000000000}", next);
        }

        /// <summary>
        /// Returns "" when fewer than 12 characters are given. Characters are assumed to be digits,
        /// because DigitOf subtracts '0'.
        /// </summary>
        private static string ComputeCheckDigit(string text) {
            if (text == null || text.Length < 12) {
                return string.Empty;
            }

            int sum = 0;
            for (int i = 0; i < 12; i += 2) {
                sum += DigitOf(text, i);
            }
            int sum2 = 0;
            for (int i = 1; i < 12; i += 2) {
                sum2 += DigitOf(text, i);
            }
            // Even positions have weight 1 and odd positions weight 3. For "123456789012":
            // 1+3+5+7+9+1=26, and (2+4+6+8+0+2)*3=66. The total is 92, and 10-(92%10) gives 8. A
            // remainder of 0 would give 10, which the next branch maps to "0".
            int check = 10 - ((sum + (sum2 * 3)) % 10);
            if (check != 10) {
                return check.ToString();
            }
            else {
                return "0";
            }
        }

        private static string ComposeGlyphs(string text)
        {
            // Convert a bit-frame representation 
            // in a glyph string representation
            byte[] frames = new byte[] {
                0,
                11,
                13,
                14,
                19,
                25,
                28,
                21,
                22,
                26,
            };

            if (string.IsNullOrEmpty(text)) {
                return string.Empty;
            }
            else if (text.Length < 13) {
                return string.Empty;
            }

            // The first digit comes from the '!' range and the second from the '`' range. Then
            // come five digits, a '|' separator, five digits from the 'P' range and the last digit
            // from the 'p' range: 14 characters in all.
            StringBuilder sb = new StringBuilder();
            int digit1 = DigitOf(text, 0);
            byte frame1 = frames[digit1];
            sb.Append(GlypChar('!', digit1));
            sb.Append(GlypChar('`', text, 1));
            // Each bit of frames[first digit], tested from 16 down to 1, picks the '@' range (bit
            // set) or the '0' range (bit clear) for the digits at positions 2 to 6. A first digit
            // of 0 selects frame 0, so all five use '0'.
            int mask = 16;
            for (int i = 2; i <= 6; i++) {
                sb.Append(GlypChar((frame1 & mask) == 0 ? '0' : '@', text, i));
                mask >>= 1;
            }
            sb.Append('|');
            for (int i = 7; i <= 11; i++) {
                sb.Append(GlypChar('P', text, i));
            }
            sb.Append(GlypChar('p', text, 12));

            return sb.ToString();
        }

        /// <summary>
        /// Fixed slices of a 13-character code: characters 0–1, then 2–11, then 12.
        /// </summary>
        private static string CountryOf(string text) {
            return text.Substring(0, 2);
        }
        private static string DataOf(string text) {
            return text.Substring(2, 10);
        }
        private static string CheckDigitOf(string text) {
            return text.Substring(12, 1);
        }
        /// <summary>
        /// Turns a digit into a character by offsetting it from the start of a range, so '0' + 3
        /// gives '3'.
        /// </summary>
        private static char GlypChar(char tableStart, int digit) {
            return (char)(tableStart + digit);
        }
        private static char GlypChar(char tableStart, string text, int index) {
            return (char)(tableStart + DigitOf(text, index));
        }
        private static int DigitOf(string text, int index) {
            return text[index] - '0';
        }
        #endregion
    }
}
