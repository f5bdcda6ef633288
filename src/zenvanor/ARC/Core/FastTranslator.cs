/*
 * Maps 2D points from one quadrilateral to another through a perspective transform (homography).
 * The constructor chains two steps: source quad to unit square, then unit square to destination
 * quad. It builds the reverse chain the same way for TranslateInv. Corner k of each quad pairs
 * with square corner (0,0), (1,0), (1,1) or (0,1) for k = 0..3. So the four points must be passed
 * in matching order on both sides.
 */
using UnityEngine;

namespace zenvanor.ARC.Core
{
	public class FastTranslator
	{
		private Matrix4x4 warpMat;
		private Matrix4x4 invWarpMat;

		public FastTranslator(Vector2 src_p1, Vector2 src_p2, Vector2 src_p3, Vector2 src_p4, Vector2 dst_p1,
			Vector2 dst_p2, Vector2 dst_p3, Vector2 dst_p4)
		{
			var quadToSquare = computeQuadToSquare(src_p1.x, src_p1.y, src_p2.x, src_p2.y, src_p3.x, src_p3.y, src_p4.x,
				src_p4.y);
			var squareToQuad = computeSquareToQuad(dst_p1.x, dst_p1.y, dst_p2.x, dst_p2.y, dst_p3.x, dst_p3.y, dst_p4.x,
				dst_p4.y);
			// The helpers build matrices for row vectors, with translation in m30/m31. Unity
			// multiplies matrix by column vector, so the product is transposed; in row form
			// p*(A*B) applies quad-to-square first.
			warpMat = (quadToSquare*squareToQuad).transpose;
			var quadToSquareInv = computeQuadToSquare(dst_p1.x, dst_p1.y, dst_p2.x, dst_p2.y, dst_p3.x, dst_p3.y,
				dst_p4.x, dst_p4.y);
			var squareToQuadInv = computeSquareToQuad(src_p1.x, src_p1.y, src_p2.x, src_p2.y, src_p3.x, src_p3.y,
				src_p4.x, src_p4.y);
			invWarpMat = (quadToSquareInv*squareToQuadInv).transpose;
		}

		public Vector4 TranslateInv(float x, float y)
		{
			// The perspective divide by w turns the homogeneous result back into a point, so the
			// returned w is always 1 and z stays 0.
			var translated = invWarpMat*new Vector4(x, y, 0f, 1f);
			return new Vector4(translated.x/translated.w, translated.y/translated.w, translated.z/translated.w,
				translated.w/translated.w);
		}

		public Vector4 Translate(float x, float y)
		{
			// Same divide as TranslateInv but with the forward matrix, so a source corner lands
			// exactly on the matching destination corner.
			var translated = warpMat*new Vector4(x, y, 0f, 1f);
			return new Vector4(translated.x/translated.w, translated.y/translated.w, translated.z/translated.w,
				translated.w/translated.w);
		}

		public Vector4 Translate(Vector2 arg)
		{
			return Translate(arg.x, arg.y);
		}

		/// <summary>
		///     computeSquareToQuad Computes a homography mapping the square area [0, 1]x[0, 1] onto the quadrilateral
		///     (x0, y0), (x1, y1), (x2, y2), (x3, y3).
		/// </summary>
		private static Matrix4x4 computeSquareToQuad(float x0, float y0, float x1, float y1, float x2, float y2, float x3,
			float y3)
		{
			var dx1 = x1 - x2;
			var dy1 = y1 - y2;

			var dx2 = x3 - x2;
			var dy2 = y3 - y2;

			// dx3/dy3 are zero for a parallelogram, which makes multOne and multTwo zero and
			// leaves an affine map with w = 1 everywhere.
			var dx3 = x0 - x1 + x2 - x3;
			var dy3 = y0 - y1 + y2 - y3;

			// The determinant is zero when the edge vectors from corner 2 are parallel, such as
			// for a collapsed quad; the divisions below then yield infinities or NaN.
			var determinant = dx1*dy2 - dx2*dy1;
			var multOne = (dx3*dy2 - dx2*dy3)/determinant;
			var multTwo = (dx1*dy3 - dx3*dy1)/determinant;

			return new Matrix4x4
			{
				m00 = x1 - x0 + multOne*x1,
				m01 = y1 - y0 + multOne*y1,
				m02 = 0,
				m03 = multOne,

				m10 = x3 - x0 + multTwo*x3,
				m11 = y3 - y0 + multTwo*y3,
				m12 = 0,
				m13 = multTwo,

				m20 = 0,
				m21 = 0,
				m22 = 1,
				m23 = 0,

				m30 = x0,
				m31 = y0,
				m32 = 0,
				m33 = 1
			};
		}

		/// <summary>
		///     Computes an homography mapping the quadrilateral (x0, y0), (x1, y1), (x2, y2), (x3, y3)
		///     onto the square area [0, 1]x[0, 1].
		/// </summary>
		private static Matrix4x4 computeQuadToSquare(float x0, float y0, float x1, float y1, float x2, float y2, float x3,
			float y3)
		{
			var homo = computeSquareToQuad(x0, y0, x1, y1, x2, y2, x3, y3);
			var a = homo.m00;
			var ab = homo.m01;
			var ac = homo.m03;
			var d = homo.m10;
			var de = homo.m11;
			var ef = homo.m13;
			var g = homo.m30;
			var gh = homo.m31;

			// Builds the adjugate of the 3x3 part made of rows and columns 0, 1 and 3 (x, y, w);
			// the unused z row and column are reset to identity below.
			var egfh = de - gh*ef;
			var fggd = g*ef - d;
			var dhge = d*gh - g*de;
			var hcbe = gh*ac - ab;
			var aggc = a - g*ac;
			var gab = g*ab - a*gh;
			var bfce = ab*ef - de*ac;
			var dcaf = d*ac - a*ef;
			var aebd = a*de - d*ab;

			// Inverse determinant by cofactor expansion along the first column; scaling the
			// adjugate by it completes the inverse of the square-to-quad matrix.
			var invDet = 1f/(a*(egfh) + d*(hcbe) + g*(bfce));

			homo.m00 = egfh*invDet;
			homo.m01 = hcbe*invDet;
			homo.m02 = 0f;
			homo.m03 = bfce*invDet;
			homo.m10 = fggd*invDet;
			homo.m11 = aggc*invDet;
			homo.m12 = 0f;
			homo.m13 = dcaf*invDet;
			homo.m20 = 0f;
			homo.m21 = 0f;
			homo.m22 = 1f;
			homo.m23 = 0f;
			homo.m30 = dhge*invDet;
			homo.m31 = gab*invDet;
			homo.m32 = 0f;
			homo.m33 = aebd*invDet;

			return homo;
		}
	}
}
