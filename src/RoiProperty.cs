/*
 * Describes a rectangular region by its offset (hpos, vpos), its size (hsize, vsize) and a step
 * per axis (unit_x, unit_y) that offsets and sizes must be multiples of. Instance methods test,
 * copy, clip and resize the region, and most return this so calls can be chained.
 * roundValuesToGranularityLimits snaps offsets first and then sizes through the static rounding
 * helpers; the size rounding depends on the already rounded offset. The mirror and flip helpers
 * convert a rectangle's position on a reversed axis back to the unreversed axis.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;

namespace IXVAVIO
{
	public class RoiProperty
	{
		public RoiProperty()
		{
			this.unit_x = (this.unit_y = (this.hpos = (this.vpos = (this.hsize = (this.vsize = 0)))));
			this.bUnitsValid = false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isFullfillingCameraGranularityLimits()
		{
			if (this.unit_x == 1 && this.unit_y == 1)
			{
				return true;
			}
			// The zero checks come first so the modulo never divides by zero. For example, unit_x
			// 4 with hpos 8 and hsize 10 fails because 10 % 4 = 2.
			return this.unit_x != 0 && this.unit_y != 0
				&& this.hpos % this.unit_x == 0
				&& this.vpos % this.unit_y == 0
				&& this.hsize % this.unit_x == 0
				&& this.vsize % this.unit_y == 0;
		}

		public void updateImageRegion(ref Rectangle region)
		{
			this.hpos = region.X;
			this.vpos = region.Y;
			this.hsize = region.Width;
			this.vsize = region.Height;
		}

		/// <summary>
		/// True only when the region starts at the origin and its size equals the given resolution
		/// exactly.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool isEqualToVideoMode(int xRes, int yRes)
		{
			bool flag;
			if (this.hpos == 0 && this.vpos == 0 && this.hsize == xRes)
			{
				flag = (this.vsize == yRes);
			}
			else
			{
				flag = false;
			}
			return flag;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isZeroOffsetRegionSelected()
		{
			bool flag;
			if (this.hpos == 0)
			{
				flag = (this.vpos == 0);
			}
			else
			{
				flag = false;
			}
			return flag;
		}

		/// <summary>
		/// Both sizes must be zero; a region with just one zero dimension does not count as empty.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool isEmptyRegion()
		{
			bool flag;
			if (this.hsize == 0)
			{
				flag = (this.vsize == 0);
			}
			else
			{
				flag = false;
			}
			return flag;
		}

		/// <summary>
		/// Requires positive steps and positive sizes. Offsets and bUnitsValid are not checked.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool isDefined()
		{
			bool flag;
			bool flag2;
			if (this.unit_x > 0 && this.unit_y > 0 && this.hsize > 0)
			{
				flag2 = (this.vsize > 0);
			}
			else
			{
				flag2 = false;
			}
			flag = flag2;
			return flag;
		}

		/// <summary>
		/// A null argument resets every field to the state the constructor produces.
		/// </summary>
		public RoiProperty copyValuesFrom(RoiProperty other)
		{
			bool flag = other != null;
			if (flag)
			{
				this.unit_x = other.unit_x;
				this.unit_y = other.unit_y;
				this.hpos = other.hpos;
				this.vpos = other.vpos;
				this.hsize = other.hsize;
				this.vsize = other.vsize;
				this.bUnitsValid = other.bUnitsValid;
			}
			else
			{
				this.unit_x = (this.unit_y = (this.hpos = (this.vpos = (this.hsize = (this.vsize = 0)))));
				this.bUnitsValid = false;
			}
			return this;
		}

		public RoiProperty reSizeToBitmapSize(Bitmap bmp)
		{
			this.hsize = bmp.Width;
			this.vsize = bmp.Height;
			return this;
		}

		/// <summary>
		/// Sets both steps to 1, so later granularity checks on this region always pass.
		/// </summary>
		public RoiProperty copySizeWithZeroOffsets(Bitmap bmp)
		{
			this.unit_x = 1;
			this.unit_y = 1;
			this.hpos = 0;
			this.vpos = 0;
			this.hsize = bmp.Width;
			this.vsize = bmp.Height;
			this.bUnitsValid = true;
			return this;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool isSizeMatchingBitmapSize(Bitmap bmp)
		{
			bool flag;
			if (this.hsize == bmp.Width)
			{
				flag = (this.vsize == bmp.Height);
			}
			else
			{
				flag = false;
			}
			return flag;
		}

		/// <summary>
		/// Recomputes bUnitsValid from the two steps alone: true only when both are positive. The
		/// new value is also returned.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool updateUnitsValidByInternalState()
		{
			bool flag;
			int rhs;
			if (this.unit_x > 0)
			{
				rhs = ((this.unit_y > 0) ? 1 : 0);
			}
			else
			{
				rhs = 0;
			}
			flag = (rhs != 0);
			this.bUnitsValid = flag;
			return flag;
		}

		/// <summary>
		/// Offsets are rounded before sizes because each size is limited by the space left after
		/// its rounded offset, which keeps offset plus size within the maximum.
		/// </summary>
		public RoiProperty roundValuesToGranularityLimits(int xMax, int yMax)
		{
			int xGridOffs = RoiProperty.roundOffsetToGridPos(this.hpos, this.unit_x, xMax);
			int yGridOffs = RoiProperty.roundOffsetToGridPos(this.vpos, this.unit_y, yMax);
			int xGridRoundedSize = RoiProperty.roundSizeToGridLimit(xGridOffs, this.hsize, this.unit_x, xMax);
			int yGridRoundedSize = RoiProperty.roundSizeToGridLimit(yGridOffs, this.vsize, this.unit_y, yMax);
			this.hpos = xGridOffs;
			this.vpos = yGridOffs;
			this.hsize = xGridRoundedSize;
			this.vsize = yGridRoundedSize;
			return this;
		}

		public int getClippedPosH(int hMax)
		{
			return Math.Max(Math.Min(this.hpos, hMax), 0);
		}

		public int getClippedPosV(int vMax)
		{
			return Math.Max(Math.Min(this.vpos, vMax), 0);
		}

		public int getClippedSizeH(int hMax)
		{
			return Math.Max(Math.Min(this.hsize, hMax), 0);
		}

		public int getClippedSizeV(int vMax)
		{
			return Math.Max(Math.Min(this.vsize, vMax), 0);
		}

		/// <summary>
		/// Each value is clamped into 0..max on its own. For example, hpos 600 and hsize 700 with
		/// hMax 640 become 600 and 640, and their sum is not limited.
		/// </summary>
		public RoiProperty clipSelfToMinMax(int hMax, int vMax)
		{
			this.hpos = Math.Max(Math.Min(this.hpos, hMax), 0);
			this.vpos = Math.Max(Math.Min(this.vpos, vMax), 0);
			this.hsize = Math.Max(Math.Min(this.hsize, hMax), 0);
			this.vsize = Math.Max(Math.Min(this.vsize, vMax), 0);
			return this;
		}

		public override string ToString()
		{
			return string.Concat(new object[]
			{
				"(",
				this.hpos,
				", ",
				this.vpos,
				"), [",
				this.hsize,
				", ",
				this.vsize,
				"]"
			});
		}

		/// <summary>
		/// The highest offset allowed is maxValue - inc, which leaves room for one step of size.
		/// Worked example with inc 4 and max 64: offset 10 gives num2=8 and num3=12; the distances
		/// tie at 2, so it rounds down to 8. Offset 11 gives 12. Offset 70 gives num2=num3=60, so
		/// the result is 60. With inc 1, the offset is only capped.
		/// </summary>
		public static int roundOffsetToGridPos(int offset, int inc, int maxValue)
		{
			int num = maxValue - inc;
			bool flag = num % inc == 0;
			Debug.Assert(flag);
			bool flag2 = inc == 1;
			int result;
			if (flag2)
			{
				result = Math.Min(offset, num);
			}
			else
			{
				int num2 = Math.Min(offset - offset % inc, num);
				int num3 = Math.Min(num2 + inc, num);
				if (num2 == num && num2 == num3)
				{
					result = num;
				}
				else if (Math.Abs(offset - num2) > Math.Abs(num3 - offset))
				{
					result = num3;
				}
				else
				{
					result = num2;
				}
			}
			return result;
		}

		/// <summary>
		/// A size below one step is raised to inc, and any size is capped at the space left,
		/// maxValue - gridOffset. Worked example with gridOffset 8, size 10, inc 4 and max 64:
		/// num2=2, num3=8 and num4=12; the distances tie, so it rounds down to 8.
		/// </summary>
		public static int roundSizeToGridLimit(int gridOffset, int size, int inc, int maxValue)
		{
			bool flag = gridOffset < maxValue;
			Debug.Assert(flag);
			bool flag2 = gridOffset % inc == 0;
			Debug.Assert(flag2);
			int num = maxValue - gridOffset;
			bool flag3 = num % inc == 0;
			Debug.Assert(flag3);
			bool flag4 = inc == 1;
			int result;
			if (flag4)
			{
				result = Math.Min(size, num);
			}
			else
			{
				size = Math.Max(size, inc);
				size = Math.Min(size, num);
				int num2 = size % inc;
				bool flag5 = num2 != 0;
				if (flag5)
				{
					int num3 = Math.Min(size - num2, num);
					int num4 = Math.Min(num3 + inc, num);
					bool flag6 = Math.Abs(size - num3) <= Math.Abs(num4 - size);
					if (flag6)
					{
						result = Math.Min(num3, num);
					}
					else
					{
						result = Math.Min(num4, num);
					}
				}
				else
				{
					result = Math.Min(size, num);
				}
			}
			return result;
		}

		/// <summary>
		/// Sets X to xMaxRes - X - Width and also returns it. For example, X 10, Width 20 and
		/// xMaxRes 100 give 100 - 29 - 1 = 70. Width is left unchanged.
		/// </summary>
		public static int mapMirrorCoordToOrigCoord(ref Rectangle imgRegion, int xMaxRes)
		{
			int num = imgRegion.X - 1;
			int num2 = imgRegion.Width + num;
			imgRegion.X = xMaxRes - num2 - 1;
			return imgRegion.X;
		}

		/// <summary>
		/// Same mapping on the vertical axis: Y becomes yMaxRes - Y - Height.
		/// </summary>
		public static int mapFlipCoordToOrigCoord(ref Rectangle imgRegion, int yMaxRes)
		{
			int num = imgRegion.Y - 1;
			int num2 = imgRegion.Height + num;
			imgRegion.Y = yMaxRes - num2 - 1;
			return imgRegion.Y;
		}

		/// <summary>
		/// A step of 0 means the step is unset and fails the granularity and definition checks. A
		/// step of 1 means any value fits.
		/// </summary>
		public int unit_x;

		public int unit_y;

		public int hpos;

		public int vpos;

		public int hsize;

		public int vsize;

		/// <summary>
		/// Written by copyValuesFrom, copySizeWithZeroOffsets and updateUnitsValidByInternalState.
		/// None of the check methods here consult it.
		/// </summary>
		public bool bUnitsValid;
	}
}
