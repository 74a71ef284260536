/*
 * Holds one set of image markers: a laser point, two gap endpoints and a distance value, all plain
 * doubles that start at zero. Setters store values as given and nothing is derived, so Distance is
 * not computed from the gap points. copy overwrites all seven fields from another instance.
 */
namespace IXVAVIO
{
	#region --- AnalysisMarkers class ---
	//Stores coordinates of the laser and gap markers
	public class AnalysisMarkers
	{
		private	double _xLaser;
		private	double _yLaser;
		private double _x1Gap, _y1Gap;
		private	double _x2Gap, _y2Gap;		
		private double _dist;//distance between 2 gap points

		public AnalysisMarkers()
		{
			_xLaser = 0; 
			_yLaser = 0;
			_x1Gap = 0;
			_y1Gap = 0;
			_x2Gap = 0;
			_y2Gap = 0;
			_dist = 0;
		}

		public bool IsLaserSet
		{
			// Only a negative coordinate reads as unset, so the all-zero default already counts as
			// set.
			get { return (_xLaser >= 0 && _yLaser >= 0);  }
		}
		public bool IsGapSet
		{
			// Coinciding endpoints read as no gap, including the all-zero default; (0,0)-(5,0)
			// reads as set.
			get { return (_x1Gap != _x2Gap || _y1Gap != _y2Gap); }
		}

		public double LaserX
		{
			get { return _xLaser; }
			set { _xLaser = value; }
		}
		public double LaserY
		{
			get { return _yLaser; }
			set { _yLaser = value; }
		}
		public double GapX1
		{
			get { return _x1Gap; }
			set { _x1Gap = value; }
		}
		public double GapY1
		{
			get { return _y1Gap; }
			set { _y1Gap = value; }
		}
		public double GapX2
		{
			get { return _x2Gap; }
			set { _x2Gap = value; }
		}
		public double GapY2
		{
			get { return _y2Gap; }
			set { _y2Gap = value; }
		}
		public double Distance
		{
			get { return _dist; }
			set { _dist = value; }
		}

		public bool IsEmpty
		{
			get
			{
				bool empty = _xLaser == 0 && _yLaser == 0 &&
					_x1Gap == 0 && _y1Gap == 0 &&
					_x2Gap == 0 && _y2Gap == 0 && _dist == 0;
				return empty;
			}
		}
		/// <summary>
		/// other must not be null, since its fields are read directly.
		/// </summary>
		public void copy(AnalysisMarkers other)
		{
			_xLaser = other._xLaser;
			_yLaser = other._yLaser;
			_x1Gap = other._x1Gap;
			_y1Gap = other._y1Gap;
			_x2Gap = other._x2Gap;
			_y2Gap = other._y2Gap;
			_dist = other._dist;
		}
	}
	#endregion
}
