using System;

namespace IXVAVIO
{
    /// <summary>
    /// Distance measurement settings for grid lines.
    /// </summary>
    public class GridLinesDeltaDistSetting
    {
        /// <summary>
        /// GridLinesDeltaDistSetting copy constructor
        /// 
        /// </summary>
        /// <param name="other">A GridLinesDeltaDistSetting instance to copy from.
        /// </param>
        public GridLinesDeltaDistSetting(GridLinesDeltaDistSetting other)
        {
            // The strings are immutable, so sharing the references with other is enough. A null
            // other throws.
            this._id = other._id;
            this._fromLineTag = other._fromLineTag;
            this._toLineTag = other._toLineTag;
        }

        /// <summary>
        /// Create a new GridLinesDeltaDistSetting instance with only an identifier
        /// definition.
        /// </summary>
        public GridLinesDeltaDistSetting(string id)
        {
            this._id = id;
            // Empty tags mean undefined: isDefined stays false until both tags are set.
            string str = "";
            this._fromLineTag = str;
            this._toLineTag = str;
        }

        /// <summary>
        /// Set this object instance with content of another GridLinesDeltaDistSetting instance
        /// @param other  The other GridLinesDeltaDistSetting instance to copy the contents from.
        /// </summary>
        public void set(GridLinesDeltaDistSetting other)
        {
            // The id is copied too, so this instance takes on the other's identity as seen by
            // lookups by id.
            this._id = other._id;
            this._fromLineTag = other._fromLineTag;
            this._toLineTag = other._toLineTag;
        }

        /// <summary>
        /// Return the value of the delta dist. measurement extension identifier. The extension 
        /// identifier is one of: delta1, delta2, delta 3, or delta 4, correspondingly.
        /// @return The identifier.
        /// </summary>
        public string getId()  { return _id; }
        
        /// <summary>
        /// Set the delta dist. measurement extension id value.
        /// @param id  The identifier value: delta1, delta2, delta3, or delta4.
        /// </summary>
        public void setId(string id)  { _id = id; }

        /// <summary>
        /// Return the grid line tag value of the previous (left) closed line.
        /// Normally these are one of the aliases: "left", "center-left", 
        /// "center-right" or "right".
        /// @return The closed line tag.
        /// </summary>
        public string getFromLineTag()  { return _fromLineTag; }
        
        /// <summary>
        /// Set the grid line tag value of the previous (left) closed line.
        /// @param tag  The tag of the line.
        /// </summary>
        public void setFromLineTag(string tag)  { _fromLineTag = tag; }

        /// <summary>
        /// Return the grid line tag value of the next (right) closed line. 
        /// Normally these are one of the aliases: "left", "center-left", 
        /// "center-right" or "right".
        /// @return The closed line tag.
        /// </summary>
        public string getToLineTag()  { return _toLineTag; }
        
        /// <summary>
        /// Set the grid line tag value of the next (right) closed line.
        /// @param tag  The tag of the line.
        /// </summary>
        public void setToLineTag(string tag)  { _toLineTag = tag; }

        /// <summary>
        /// Check if delta distance measurement line tags are defined between two 
        /// grid lines, both non-empty from and to tags.
        /// @return  true if the object dist from and to tags are not empty strings.
        /// </summary>
        public bool isDefined()
        {
            int num;
            // Tags must not be null, because Length on a null tag throws. Both tags must be
            // non-empty for the setting to count.
            if (_fromLineTag.Length > 0 && _toLineTag.Length > 0)
            {
                num = 1;
            }
            else
            {
                num = 0;
            }
            return num != 0;
        }

        /// <summary>
        /// Construct a serialized string representation of this GridLinesDeltaDistSetting instance.
        /// @return The serialized string.
        /// </summary>
        public override string ToString()
        {
            string str3;
            string str5;
            string str6;
            string str7;
            string str11;

            // The output format is id;'from';'to', for example "delta1;'left';'right'". An
            // undefined setting gives "delta1;'';''". The to tag is built first but written last,
            // which is the order parseFromString reads.
            string str9 = this._toLineTag;
            str6 = "'";
            str11 = str6 + str9 + str6;
            string str8 = this._fromLineTag;
            str5 = "'";
            str7 = str5 + str8 + str5;
            str3 = ";";

            return this._id + str3 + str7 + str3 + str11;
        }

        /// <summary>
        /// Parse input serialized string and initialize the input instance setting with the values 
        /// @param values  The serialized string to parse.
        /// @param setting The instance of the setting to parse the value to.
        /// @return The input parameter setting if it was successfully initialized with *values serialized data.
        /// </summary>
        public static GridLinesDeltaDistSetting parseFromString(string values, GridLinesDeltaDistSetting setting)
        {
            // There is no escaping, so tags must not contain ';'. Fewer than three fields throws
            // IndexOutOfRangeException, and fields after the third are ignored.
            char[] splitter = { ';' };
            string[] entries = values.Split(splitter);

            // Each field is trimmed before its quotes are removed, so spaces outside the quotes
            // are dropped and spaces inside them are kept.
            setting._id = entries[0].Trim();
            string tag2 = entries[1].Trim();
            // A bare pair of quotes is the serialized empty tag.
            if (!tag2.Equals("''"))
            {
                setting._fromLineTag = deserializeTag(tag2);
            }
            else
            {
                setting._fromLineTag = "";
            }

            string tag3 = entries[2].Trim();
            if (!tag3.Equals("''"))
            {
                setting._toLineTag = deserializeTag(tag3);
            }
            else
            {
                setting._toLineTag = "";
            }
            return setting;
        }

        /// <summary>
        /// Create a new instance of GridLinesDeltaDistSetting new settings object with contents taken from input string data, *values.
        /// 
        /// </summary>
        /// <param name="values">A string to parse the values of GridLinesDeltaDistSetting from
        /// </param>
        /// <returns>A new instance of GridLinesDeltaDistSetting if parsing was successful, and correct values were parsed.
        /// </returns>
        public static GridLinesDeltaDistSetting parseFromString(string values)
        {
            // The empty id is always overwritten by the parsed one.
            return parseFromString(values, new GridLinesDeltaDistSetting(""));
        }

        private string serializedTag(string tag)
        {
            string str2 = "'";
            return str2 + tag + str2;
        }

        /// <summary>
        /// Removes at most one leading and one trailing quote, so "'left'" becomes "left" and
        /// unquoted text passes through unchanged. Strings shorter than two characters return "".
        /// </summary>
        private static string deserializeTag(string tag)
        {
            if (!tag.Equals("''") && tag.Length > 1)
            {
                if (tag.StartsWith("'"))
                {
                    tag = tag.Substring(1);
                }
                if (tag.EndsWith("'"))
                {
                    tag = tag.Substring(0, tag.Length - 1);
                }
                return tag;
            }
            return "";
        }

        private string _id;
        private string _fromLineTag;
        private string _toLineTag;
    }
}
