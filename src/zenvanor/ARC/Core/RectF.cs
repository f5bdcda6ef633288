/*
 * An axis-aligned float rectangle stored as left, top, width and height. It also serves pixel
 * grids, where the usable max coordinate is xMax-1. Its helpers build rectangles from two points,
 * enumerate corners, perimeter pixels and interior integer points, normalise coordinates against
 * another rectangle, and fit one rectangle inside another. Methods that change the shape return a
 * new RectF and leave this one untouched.
 */
using UnityEngine;

namespace zenvanor.ARC.Core
{
	public class RectF
	{
		private float left;
		private float top;
		public float width;
		public float height;

		public RectF(float __left, float __top, float __width, float __height)
		{
			left = __left;
			top = __top;
			width = __width;
			height = __height;
		}

		/// <summary>
		/// Takes the per-axis minimum as the origin, so the two points may be given in any order
		/// and the size is never negative.
		/// </summary>
		public RectF(Vector2 p1, Vector2 p2) : this(Mathf.Min(p1.x, p2.x), Mathf.Min(p1.y, p2.y),
			Mathf.Abs(p1.x - p2.x), Mathf.Abs(p1.y - p2.y))
		{
		}

		public static RectF New_RectBy2Points(float p1x, float p1y, float p2x, float p2y)
		{
			return new RectF(Mathf.Min(p1x, p2x), Mathf.Min(p1y, p2y),
				Mathf.Abs(p1x - p2x), Mathf.Abs(p1y - p2y));
		}

		public Vector2 getPosition()
		{
			return new Vector2(xMin(), yMin());
		}

		public Vector2 getSize()
		{
			return new Vector2(width, height);
		}

		public Vector2 getCenter()
		{
			return new Vector2((xMin() + xMax())/2f, (yMin() + yMax())/2f);
		}

		/// <summary>
		/// Corners are inclusive pixel positions, so the far edges use xMax-1 and yMax-1; a 4x3
		/// rectangle at 0,0 has its far corner at (3, 2).
		/// </summary>
		public Vector2[] Get_Corners()
		{
			return new[]
			{
				new Vector2(xMin(), yMin()),
				new Vector2(xMin(), yMax() - 1f),
				new Vector2(xMax() - 1f, yMin()),
				new Vector2(xMax() - 1f, yMax() - 1f)
			};
		}

		/// <summary>
		///     Не работает нормально на 1-пиксельных рамках!
		/// </summary>
		public Vector2 Get_PerimPointN(int coord)
		{
			// Walks the border starting at the min corner: along the yMin row, down the xMax-1
			// column, back along the yMax-1 row, then up the xMin column. For a 4x3 rectangle,
			// coords 0..9 cover all 10 border pixels and coord 3 gives (3, 0).
			if (coord < width - 1f)
			{
				return new Vector2(xMin() + coord, yMin());
			}

			coord -= (int) width - 1;
			if (coord < height - 1f)
			{
				return new Vector2(xMax() - 1f, yMin() + coord);
			}

			coord -= (int) height - 1;
			if (coord < width - 1f)
			{
				return new Vector2(xMax() - 1f - coord, yMax() - 1f);
			}

			coord -= (int) width - 1;
			if (coord < height - 1f)
			{
				return new Vector2(xMin(), yMax() - 1f - coord);
			}

			// The Vector4 converts implicitly to Vector2, so an index past the border yields (0,
			// 0).
			return new Vector4(0f, 0f, 0f, 0f);
		}

		/// <summary>
		///     Переводит точку в нормализованную систему координат границ этое обрамляющего прямоугольника.
		/// </summary>
		public Vector2 PointToNormalized(Vector2 p)
		{
			return new Vector2((p.x - xMin())/width, (p.y - yMin())/height);
		}

		/// <summary>
		///     Список точек внутри обрамляющего прямоугольника, с целыми координатами int.
		/// </summary>
		public Vector2[] Get_AllIntPointsInside()
		{
			var _res = new System.Collections.Generic.List<Vector2>();
			// Bounds are truncated to int and the max is exclusive; x is the outer loop, so points
			// come column by column.
			for (int i = (int) xMin(), ie = (int) xMax(); i < ie; ++i)
			{
				for (int j = (int) yMin(), je = (int) yMax(); j < je; ++j)
				{
					_res.Add(new Vector2(i, j));
				}
			}

			return _res.ToArray();
		}

		/// <summary>
		/// Returns the smallest rectangle that covers both this one and p.
		/// </summary>
		public RectF Append(Vector2 p)
		{
			var _left = p.x < xMin() ? p.x : xMin();
			var _top = p.y < yMin() ? p.y : yMin();
			var _right = p.x > xMax() ? p.x : xMax();
			var _bottom = p.y > yMax() ? p.y : yMax();

			return new RectF(_left, _top, _right - _left, _bottom - _top);
		}

		/// <summary>
		/// Expresses this rectangle in arg's 0..1 space. With invertY the y values are negated, and
		/// the two-point constructor reorders them so the height stays positive.
		/// </summary>
		public RectF Get_CoordsRelativeTo(RectF arg, bool invertY = false)
		{
			var _p00 = arg.PointToNormalized(p00());
			var _p11 = arg.PointToNormalized(p11());
			if (invertY)
			{
				_p00.y *= -1f;
				_p11.y *= -1f;
			}

			return new RectF(_p00, _p11);
		}

		public float xMin()
		{
			return left;
		}

		public float xMax()
		{
			return left + width;
		}

		public float yMin()
		{
			return top;
		}

		public float yMax()
		{
			return height + top;
		}

		public Vector2 p00()
		{
			return new Vector2(xMin(), yMin());
		}

		public Vector2 p01()
		{
			return new Vector2(xMin(), yMax());
		}

		public Vector2 p11()
		{
			return new Vector2(xMax(), yMax());
		}

		public Vector2 p10()
		{
			return new Vector2(xMax(), yMin());
		}

		public bool Contains(RectF arg)
		{
			return xMin() <= arg.xMin() && xMax() >= arg.xMax() && yMin() <= arg.yMin() && yMax() >= arg.yMax();
		}

		public RectF Quantize()
		{
			// The int cast truncates toward zero, so -0.5 becomes 0 rather than -1.
			return new RectF((int) xMin(), (int) yMin(), (int) width, (int) height);
		}

		public bool isEmpty()
		{
			return width < 1f || height < 1f;
		}

		public RectF Get_Shrinked()
		{
			return new RectF(xMin() + 1f, yMin() + 1f, width - 2f, height - 2f);
		}

		public RectF Get_Grown()
		{
			return new RectF(xMin() - 1f, yMin() - 1f, width + 2f, height + 2f);
		}

		public bool Can_Shrink()
		{
			return width > 1f && height > 1f;
		}

		public int Get_PerimeterPxCount()
		{
			// Corner pixels are shared by two edges, hence the -4; a 4x3 rectangle has 10 border
			// pixels.
			return ((int) width*2 + (int) height*2 - 4);
		}

		/// <summary>
		///     Вписывает arg в this, оставляя по MarginPercent процентов белой рамки
		///     Также, если Small не помещается внутри, то приводит его к нужному соотношению сторон
		/// </summary>
		public RectF LocateInside(RectF Small, float MarginPercent)
		{
			// Margin is dividing by 50 because it applies on both sides; 10 percent leaves 80
			// percent of each dimension.
			var _pxWidth = width*(1f - MarginPercent/50f);
			var _pxHeight = height*(1f - MarginPercent/50f);

			var _pxWidth_fromH = _pxHeight/Small.height*Small.width;
			var _pxHeight_fromW = _pxWidth/Small.width*Small.height;

			var _wResult = 0f;
			var _hResult = 0f;
			// Picks the larger size that keeps Small's aspect ratio and fits both limits, then
			// never grows past Small's own size. In a 100x100 box with margin 10, a 40x20 Small
			// first fits as 80x40, is capped back to 40x20, and is centred at (30, 40).
			if (_pxWidth < _pxWidth_fromH)
			{
				_wResult = _pxWidth;
				_hResult = _pxHeight_fromW;
			}
			else
			{
				_wResult = _pxWidth_fromH;
				_hResult = _pxHeight;
			}

			if (_wResult > Small.width || _hResult > Small.height)
			{
				_wResult = Small.width;
				_hResult = Small.height;
			}

			var _center_x = xMin() + width/2f;
			var _center_y = yMin() + height/2f;
			return new RectF(_center_x - _wResult/2f, _center_y - _hResult/2f, _wResult, _hResult);
		}

		public override string ToString()
		{
			return "RectF( " + left + ", " + top + ", " + width + ", " + height + " )";
		}
	}
}
