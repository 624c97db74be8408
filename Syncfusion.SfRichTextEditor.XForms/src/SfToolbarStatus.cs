/*
 * Holds the formatting state of the current selection as a data contract whose lower-case member
 * names are the serialized names. The colour setters turn CSS rgb() or rgba() strings into
 * six-digit hex and store an empty string for anything else.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Syncfusion.XForms.RichTextEditor
{
    [DataContract]
    public class SfToolbarStatus
    {
        /// <summary>
        /// Empty by default, the same value the converter gives for no colour.
        /// </summary>
        string m_backColor = string.Empty;
        string m_fontColor = string.Empty;

        [DataMember]
        public bool bold { get; set; }

        [DataMember]
        public bool italic { get; set; }

        [DataMember]
        public bool underline { get; set; }

        [DataMember]
        public string fontcolor
        {
            get
            {
                return m_fontColor;
            }
            set
            {
                m_fontColor = ConvertRgbToHexString(value);
            }
        }

        [DataMember]
        public string backgroundcolor
        {
            get
            {
                return m_backColor;
            }
            set
            {
                m_backColor = ConvertRgbToHexString(value);
            }
        }

        /// <summary>
        /// Example: "rgb(255, 0, 0)" is stripped to "255,0,0" and becomes "FF0000"; "rgba(0,0,0,0)"
        /// gives empty; "#FF0000" holds no "rgb" and also gives empty.
        /// </summary>
        private string ConvertRgbToHexString(string color)
        {
            if (color != null && color.Contains("rgb"))
            {
                color = color.Replace(" ", "");
                color = color.Replace("rgba", "");
                color = color.Replace("rgb", "");
                color = color.Replace("(", "");
                color = color.Replace(")", "");
                // Each part must parse as an int, or int.Parse throws. Fewer than three parts
                // throws IndexOutOfRange, and FromArgb throws for values outside 0 to 255. The
                // alpha part of an "rgba" value is ignored, except that a fully transparent one
                // means no colour, like a missing value.
                var parts = color.Split(',');
                if (parts.Length > 3 && double.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture) == 0)
                    return string.Empty;
                var c = parts.Take(3).Select(item => int.Parse(item)).ToArray();
                var m = System.Drawing.Color.FromArgb(c[0], c[1], c[2]);
                string htmlColor = m.R.ToString("X2") + m.G.ToString("X2") + m.B.ToString("X2");
                // A colour of exactly 333333 is reported as empty, the same as no colour.
                if (!(htmlColor == "333333"))
                    return htmlColor;
                else
                    return string.Empty;
            }
            else
             return string.Empty;
        }

        [DataMember]
        public string fontsize { get; set; }

        [DataMember]
        public string alignments { get; set; }

        [DataMember]
        public bool orderedlist { get; set; }

        [DataMember]
        public bool unorderedlist { get; set; }

        [DataMember]
        public string formats { get; set; }

        [DataMember]
        public bool createlink { get; set; }
    }
}
