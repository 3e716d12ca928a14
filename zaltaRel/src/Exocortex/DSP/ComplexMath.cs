/*
 * Static helpers for complex numbers in both double (Complex) and float (ComplexF) form: swapping
 * two values, taking the principal square root, and raising to a real power through polar form.
 * The float overloads compute in double and round only when storing the result.
 */
namespace Exocortex.DSP
{
	public class ComplexMath
	{
		/// <summary>
		/// A private constructor means the class cannot be instantiated, so all use goes through
		/// its static methods.
		/// </summary>
		private ComplexMath()
		{
		}
		public static void Swap(ref Complex a, ref Complex b)
		{
			var c = a;
			a = b;
			b = c;
		}
		public static void Swap(ref ComplexF a, ref ComplexF b)
		{
			var c = a;
			a = b;
			b = c;
		}

		private static double _halfOfRoot2 = 0.5 * System.Math.Sqrt(2.0);
		public static ComplexF Sqrt(ComplexF c)
		{
			double a = c.Re;
			double b = c.Im;

			double s = System.Math.Sqrt(a * a + b * b);
			int sign = b < 0.0 ? -1 : 1;

			// This is the principal root: Re = sqrt((|c|+a)/2), and Im = sqrt((|c|-a)/2) carrying
			// the sign of b. For example, -4+0i gives s=4 and sign 1, because zero counts as
			// positive, so the result is 0+2i.
			c.Re = (float)(_halfOfRoot2 * System.Math.Sqrt(s + a));
			c.Im = (float)(_halfOfRoot2 * sign * System.Math.Sqrt(s - a));

			return c;
		}
		public static Complex Sqrt(Complex c)
		{
			double a = c.Re;
			double b = c.Im;

			double s = System.Math.Sqrt(a * a + b * b);
			int sign = b < 0.0 ? -1 : 1;

			c.Re = _halfOfRoot2 * System.Math.Sqrt(s + a);
			c.Im = _halfOfRoot2 * sign * System.Math.Sqrt(s - a);

			return c;
		}
		public static ComplexF Pow(ComplexF c, double exponent)
		{
			double a = c.Re;
			double b = c.Im;

			// (a²+b²)^(exponent/2) equals |c|^exponent, and the angle is scaled by the exponent.
			// For example, i squared gives r=1 and phi=π, which is about -1+0i.
			double r = System.Math.Pow(a * a + b * b, exponent * .5);
			double phi = System.Math.Atan2(b, a) * exponent;

			c.Re = (float)(r * System.Math.Cos(phi));
			c.Im = (float)(r * System.Math.Sin(phi));

			return c;
		}
		public static Complex Pow(Complex c, double exponent)
		{
			double a = c.Re;
			double b = c.Im;

			double r = System.Math.Pow(a * a + b * b, exponent * .5);
			double phi = System.Math.Atan2(b, a) * exponent;

			c.Re = r * System.Math.Cos(phi);
			c.Im = r * System.Math.Sin(phi);

			return c;
		}
	}
}
