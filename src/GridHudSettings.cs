/*
 * Holds the display options for a grid heads-up display: its screen corner, whether only delta
 * values are shown, the text color, and four delta-distance settings. The constructor creates
 * those four settings with the ids "delta1" to "delta4" and empty line tags. Callers read them
 * back by id, or as the whole array. Static helpers convert a Position to and from a fixed text
 * name, and both throw ArgumentException on any input they do not recognize.
 */
using System;
using System.Drawing;

namespace IXVAVIO
{
    public class GridHudSettings
    {
        private static String NAME_TOP_RIGHT = "top-right";
        private static String NAME_TOP_LEFT = "top-left";
        private static String NAME_BOTTOM_RIGHT = "bottom-right";
        private static String NAME_BOTTOM_LEFT = "bottom-left";

        private GridLinesDeltaDistSetting[] _deltaDistSettings;
        private Position _renderPosition;
        private bool _bShowOnlyDeltaValues;
        private Color _hudTextColor;

        public GridHudSettings()
        {
            // The array has four entries, and each is filled below, so the lookup loop never meets
            // a null slot unless an entry is later replaced with null.
            this._deltaDistSettings = new GridLinesDeltaDistSetting[4];
            this._renderPosition = Position.TopRight;
            this._bShowOnlyDeltaValues = false;
            Color color = Color.Orange;
            this._hudTextColor = color;
            this._deltaDistSettings[0] = new GridLinesDeltaDistSetting("delta1");
            this._deltaDistSettings[1] = new GridLinesDeltaDistSetting("delta2");
            this._deltaDistSettings[2] = new GridLinesDeltaDistSetting("delta3");
            this._deltaDistSettings[3] = new GridLinesDeltaDistSetting("delta4");
        }

        public void setRenderPosition(Position pos)  { this._renderPosition = pos; }
        
        public Position getRenderPosition() { return _renderPosition; }

        /// <summary>
        /// The MarshalAs attribute makes the bool cross an unmanaged boundary as a single byte.
        /// </summary>
        public void setShowOnlyDeltaValues([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bShowOnlyDelta)
        {
            this._bShowOnlyDeltaValues = bShowOnlyDelta;
        }

        public bool isShowOnlyDeltaValues()
        {
            return this._bShowOnlyDeltaValues;
        }

        public void setHudTextColor(Color color)
        {
            this._hudTextColor = color;
        }
        
        public Color getHudTextColor()
        {
            return this._hudTextColor;
        }
        
        /// <summary>
        /// Scans the array in order and returns the first entry whose id matches exactly. The match
        /// is case-sensitive. A null or unknown id, such as "delta5", gets null.
        /// </summary>
        public GridLinesDeltaDistSetting findLineDeltaDistSettingById(string idTag)
        {
            int i;
            GridLinesDeltaDistSetting[] settings = this._deltaDistSettings;
            for (i = 0; i < settings.Length; i += 1)
            {
                GridLinesDeltaDistSetting iter = settings[i];
                if (iter.getId().Equals(idTag))
                {
                    return iter;
                }
            }
            return null;
        }
        
        public GridLinesDeltaDistSetting[] getLineDeltaDistSettings()
        {
            // Returns the internal array itself, so changes made to its elements change this
            // instance.
            return this._deltaDistSettings;
        }

        public static string getRenderPositionNameByEnum(GridHudSettings.Position pos)
        {
            switch (pos)
            {
                case Position.TopRight:
                    return NAME_TOP_RIGHT;
                case Position.TopLeft:
                    return NAME_TOP_LEFT;
                case Position.BottomRight:
                    return NAME_BOTTOM_RIGHT;
                case Position.BottomLeft:
                    return NAME_BOTTOM_LEFT;
            }
            // Reached only for values outside the four named members, such as (Position)7.
            throw new ArgumentException(string.Concat("Error: Unknown enum value ", pos.ToString()));
        }

        public static Position getRenderPositionByName(string name)
        {
            // Calling Equals on the constant means a null name does not throw here. It just falls
            // through to the final ArgumentException, as does "Top-Right".
            if (NAME_TOP_RIGHT.Equals(name))
            {
                return Position.TopRight;
            }
            if (NAME_TOP_LEFT.Equals(name))
            {
                return Position.TopLeft;
            }
            if (NAME_BOTTOM_RIGHT.Equals(name))
            {
                return Position.BottomRight;
            }
            if (NAME_BOTTOM_LEFT.Equals(name))
            {
                return Position.BottomLeft;
            }
            throw new ArgumentException("Error: Unknown enum string name " + name);
        }

        /// <summary>
        /// The declaration order sets the underlying values TopRight = 0 through BottomLeft = 3.
        /// </summary>
        public enum Position
        {
            TopRight,
            TopLeft,
            BottomRight,
            BottomLeft
        }
    }
}
