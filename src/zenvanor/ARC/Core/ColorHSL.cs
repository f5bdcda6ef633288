/*
 * Colour stored as hue, saturation and a brightness channel l, all 0..1, used to pick the most
 * vivid pixel from a set. Implicit conversions to and from Color and Color32 let pixel reads feed
 * Challenge directly, which keeps whichever colour scores higher on getJuiciness. l holds the
 * largest RGB channel and s the spread relative to it, as in the hue-saturation-value model. The
 * reverse conversions rebuild RGB from that model.
 */
using UnityEngine;

namespace zenvanor.ARC.Core
{
    public struct ColorHSL
    {
        /// <summary>
        /// Hue as a fraction of a full turn, 0..1.
        /// </summary>
        public float h;
        public float s;
        /// <summary>
        /// Largest RGB channel, 0..1.
        /// </summary>
        public float l;

        /// <summary>
        /// Mutable static starting point for searches; it scores 0.
        /// </summary>
        public static ColorHSL black;

        public ColorHSL(float hue, float saturation, float lightness)
        {
            h = hue;
            l = lightness;
            s = saturation;
        }

        static ColorHSL()
        {
            black = new ColorHSL(0, 0, 0);
        }

        /// <summary>
        /// Returns (max - min) / max of the channels, and 0 for black; pure red gives 1 and mid
        /// grey 0.
        /// </summary>
        public static float getSaturation(Color arg)
        {
            float min;
            float max = (arg.r > arg.g) ? arg.r : arg.g;
            max = (max > arg.b) ? max : arg.b;
            if (max == 0)
            {
                return 0;
            }
            min = (arg.r < arg.g) ? arg.r : arg.g;
            min = (min < arg.b) ? min : arg.b;
            return (max - min) / max;
        }
        /// <summary>
        /// Scores vividness, peaking at l 0.5: below it 20·s·l + l, above it 20·(1 - l)·s + l, and
        /// both give 10·s + 0.5 at the join. Full saturation at l 0.5 scores 10.5, white scores 1
        /// and black 0.
        /// </summary>
        public float getJuiciness()
        {
            if (l <= 0.5f)
                return 10f * s * 2f * l + l;
            else
                return 20f * (1 - l) * s + l;
        }
        /// <summary>
        /// Copies arg into this value only when arg scores strictly higher, so ties keep the
        /// earlier colour; as a struct method it changes the variable it is called on.
        /// </summary>
        public void Challenge(ColorHSL arg)
        {
            if (arg.getJuiciness() > getJuiciness())
            {
                h = arg.h;
                l = arg.l;
                s = arg.s;
            }
        }
        public override string ToString()
        {
            return "ColorHLS, h:" + h.ToString() + ", l:" + l.ToString() + ", s:" + s.ToString(); ;
        }

        /// <summary>
        /// Example: orange (1, 0.5, 0) gives l 1, s 1 and h (0.5 / 1) / 6 ≈ 0.083.
        /// </summary>
        public static implicit operator ColorHSL(Color arg)
        {
            ColorHSL hsl = new ColorHSL();
            float max;
            float min;
            max = (arg.r > arg.g) ? arg.r : arg.g;
            max = (max > arg.b) ? max : arg.b;
            min = (arg.r < arg.g) ? arg.r : arg.g;
            min = (min < arg.b) ? min : arg.b;
            float delta = max - min;
            hsl.l = max;
            if (max == 0)
            {
                hsl.h = 0;
                hsl.s = 0;
                return hsl;
            }

            hsl.s = delta / max;
            // The hue sector depends on which channel is largest. When red is largest and blue
            // exceeds green, 6 is added so h stays positive; (1, 0, 0.5) gives (-0.5 + 6) / 6 ≈
            // 0.917.
            if (arg.r == max)
                hsl.h = (arg.g - arg.b) / delta + ((arg.g < arg.b) ? 6 : 0);
            else if (arg.g == max)
                hsl.h = 2 + (arg.b - arg.r) / delta;
            else
                hsl.h = 4 + (arg.r - arg.g) / delta;
            hsl.h /= 6;
            return hsl;
        }
        /// <summary>
        /// Rebuilds RGB from the six hue sectors with alpha 1; h of exactly 1 gives sector 6, which
        /// the default branch treats like sector 5.
        /// </summary>
        public static implicit operator Color(ColorHSL arg)
        {
            Color rgb = new Color();
            rgb.a = 1;

            int i;
            float f, p, q, t;

            float hueF = arg.h * 6; //from 0 to 6
            float lightness = arg.l; //from 0 to 1
            float saturation = arg.s; //from 0 to 1

            // Zero saturation is grey at brightness l, whatever the hue.
            if (saturation == 0)
            {
                rgb.r = rgb.g = rgb.b = arg.l;
                return rgb;
            }
            // we've got an ARGB color-space
            i = (int)hueF; //Removes the fractional part from this color
            f = hueF - i;


            p = lightness * (1 - saturation);
            q = lightness * (1 - saturation * f);
            t = lightness * (1 - saturation * (1 - f));

            switch (i)
            {
                case 0:
                    rgb.r = lightness;
                    rgb.g = t;
                    rgb.b = p;
                    break;
                case 1:
                    rgb.r = q;
                    rgb.g = lightness;
                    rgb.b = p;
                    break;
                case 2:
                    rgb.r = p;
                    rgb.g = lightness;
                    rgb.b = t;
                    break;
                case 3:
                    rgb.r = p;
                    rgb.g = q;
                    rgb.b = lightness;
                    break;
                case 4:
                    rgb.r = t;
                    rgb.g = p;
                    rgb.b = lightness;
                    break;
                default:
                    rgb.r = lightness;
                    rgb.g = p;
                    rgb.b = q;
                    break;
            }
            return rgb;
        }

        /// <summary>
        /// Same as the Color conversion, but on byte channels: s is a ratio and needs no rescaling,
        /// so only l is divided by 255.
        /// </summary>
        public static implicit operator ColorHSL(Color32 arg)
        {
            ColorHSL hsl = new ColorHSL();
            float max;
            float min;
            max = (arg.r > arg.g) ? arg.r : arg.g;
            max = (max > arg.b) ? max : arg.b;
            min = (arg.r < arg.g) ? arg.r : arg.g;
            min = (min < arg.b) ? min : arg.b;
            float delta = max - min;
            hsl.l = max / 255f;
            if (max == 0)
            {
                hsl.h = 0;
                hsl.s = 0;
                return hsl;
            }

            hsl.s = delta / max;
            if (arg.r == max)
                hsl.h = (arg.g - arg.b) / delta + ((arg.g < arg.b) ? 6 : 0);
            else if (arg.g == max)
                hsl.h = 2 + (arg.b - arg.r) / delta;
            else
                hsl.h = 4 + (arg.r - arg.g) / delta;
            hsl.h /= 6;
            return hsl;
        }
        /// <summary>
        /// Same sector rebuild as the Color conversion, with each channel scaled to 0..255 and
        /// truncated, and alpha set to 255.
        /// </summary>
        public static implicit operator Color32(ColorHSL arg)
        {
            Color32 rgb = new Color32();
            rgb.a = 255;

            int i;
            float f, p, q, t;

            float hueF = arg.h * 6; //from 0 to 6
            float lightness = arg.l; //from 0 to 1
            float saturation = arg.s; //from 0 to 1

            if (saturation == 0)
            {
                rgb.r = rgb.g = rgb.b = (byte)(arg.l * 255);
                return rgb;
            }
            // we've got an ARGB color-space
            i = (int)hueF; //Removes the fractional part from this color
            f = hueF - i;


            p = lightness * (1 - saturation);
            q = lightness * (1 - saturation * f);
            t = lightness * (1 - saturation * (1 - f));

            switch (i)
            {
                case 0:
                    rgb.r = (byte)(lightness * 255f);
                    rgb.g = (byte)(t * 255f);
                    rgb.b = (byte)(p * 255f);
                    break;
                case 1:
                    rgb.r = (byte)(q * 255f);
                    rgb.g = (byte)(lightness * 255f);
                    rgb.b = (byte)(p * 255f);
                    break;
                case 2:
                    rgb.r = (byte)(p * 255f);
                    rgb.g = (byte)(lightness * 255f);
                    rgb.b = (byte)(t * 255f);
                    break;
                case 3:
                    rgb.r = (byte)(p * 255f);
                    rgb.g = (byte)(q * 255f);
                    rgb.b = (byte)(lightness * 255f);
                    break;
                case 4:
                    rgb.r = (byte)(t * 255f);
                    rgb.g = (byte)(p * 255f);
                    rgb.b = (byte)(lightness * 255f);
                    break;
                default:
                    rgb.r = (byte)(lightness * 255f);
                    rgb.g = (byte)(p * 255f);
                    rgb.b = (byte)(q * 255f);
                    break;
            }
            return rgb;
        }
    }
}
