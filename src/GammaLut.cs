/*
 * Builds a gamma lookup table in 16.16 fixed point (65536 stands for 1.0) and applies it in place
 * to 8-bit or 16-bit pixel buffers. createGammaLut must run first: it sets the table and the
 * sample range that getIndexRangeNormalizer uses to scale pixel values onto table indices.
 * setGamma(1.0) drops the table, so isGammaCorrected turns false.
 */
using System;
using System.IO;

namespace IXVAVIO
{
    public class GammaLut          // KAMERA LOOK UP TABLE CLASS
    {
        /// <summary>
        /// _maxSampleValue is the input range the table was built for; _tableSize is that range
        /// plus 17.
        /// </summary>
        private uint _maxSampleValue, _tableSize;
        private double _gamma;
        private uint [] _gammaLut;

        public GammaLut()
        {
            _maxSampleValue = 0;
            _tableSize = 0;
            _gamma = 1.0;
            _gammaLut = null;
		}

        public uint [] createGammaLut(double gamma, int maxSampleValue)
        {
            int i;
            double result;

            _maxSampleValue = (uint) maxSampleValue;
            // The 17 spare entries after maxSampleValue are filled with the last value, so a
            // rounded index that goes slightly past the range still reads a valid entry.
            _tableSize = (uint) (maxSampleValue + 17);

            // Reuses the array when the size matches, so the returned reference stays the same
            // across rebuilds.
            if (_gammaLut == null || _gammaLut.Length != _tableSize)
            {
                _gammaLut = new uint[_tableSize];
            }
			_gamma = gamma;

			if (gamma == 0)               // very special case
			{
				for (i = 0; i <= maxSampleValue; i++)
				{
                    _gammaLut[i] = 65536;
				}
			}
			else if (gamma != 1.0)
			{
                double powerValue = 1.0 / gamma;
                double inverseMaxSampleValue = 1.0 / maxSampleValue;

				for (i = 0; i <= maxSampleValue; i++)
				{
					// Example: gamma 2, max 255, i 64 gives (64/255)^0.5 ≈ 0.501, stored as 32832.
					result = Math.Pow(i * inverseMaxSampleValue, powerValue);

					// limit result to [0, 1]
					if (result < 0) result = 0.0;
                    else if (result > 1.0) result = 1.0;

                    _gammaLut[i] = (uint) (result * 65536);
				}
			}

			uint lastValue = _gammaLut[maxSampleValue];
            for (i = maxSampleValue + 1; i < _gammaLut.Length; i++)
            {
                _gammaLut[i] = lastValue;
            }
            return _gammaLut;
        }

        public uint [] getLookUpTable()
        {
            return _gammaLut;
        }

        public double getGamma()
        {
            return _gamma;
        }

        public void setGamma(double gamma)
        {
            _gamma = gamma;
            if (gamma == 1.0) _gammaLut = null;
        }

        public bool isGammaCorrected()
        {
            return (_gammaLut != null && _gamma != 1.0);
        }

		public double getMaxSampleValue()
		{
			return _maxSampleValue;
		}

        /// <summary>
        /// Ratio of the table range to the image range in 16.16; a table built for 4095 with 8-bit
        /// images gives about 1052431 (16.06).
        /// </summary>
        public uint getIndexRangeNormalizer(int maxSampleValue)
        {
            double result = _maxSampleValue / (double) maxSampleValue * 65536.0;
            return (uint) result;
        }

        // Gamma-corrects a value of [0, maxValue]: the table index (value * normalizer, rounded) and the table values are
        // 16.16 fixed point
        public uint applyUint(uint value, uint normalizer, uint maxValue)
        {
            // Example: a table entry of 32832 with maxValue 255 gives 32832*255 >> 16 = 127.
            return (uint) (((ulong) _gammaLut[((ulong) value * normalizer + 0x8000) >> 16] * maxValue) >> 16);
        }

        // In place, on an image without row padding
        public unsafe void applyUint8(byte* pImg, int width, int height)
        {
            uint normalizer = getIndexRangeNormalizer(255);
            for (long i = (long) width * height - 1; i >= 0; i--)
            {
                pImg[i] = (byte) applyUint(pImg[i], normalizer, 255);
            }
        }

        public unsafe void applyUint16(ushort* pImg, int width, int height, int bitsPerPixel)
        {
            // bitsPerPixel 12 gives maxValue 4095.
            uint maxValue = (uint) ((1 << bitsPerPixel) - 1);
            uint normalizer = getIndexRangeNormalizer((int) maxValue);
            for (long i = (long) width * height - 1; i >= 0; i--)
            {
                pImg[i] = (ushort) applyUint(pImg[i], normalizer, maxValue);
            }
        }


		public void logGammaTableToFile()      // used for plotting gamma correction graphics
        {
           string str1, str2;

		    // Index step in 16.16 that walks the table range in 255 equal steps.
		    uint incrementValue = (uint) ((_maxSampleValue / 255.0) * 65536);
            double gam = _gamma * 1000;
	        // The file name holds gamma times 1000, so gamma 2.2 writes gamma_lookup_2200.txt.
	        int g = (int) Math.Round(gam);
            using (StreamWriter outputFile = File.CreateText("gamma_lookup_" + g + ".txt"))
		    {
               int i = 0;
               // The loop runs on i, writing 255 lines for inputs 0/255 through 254/255.
               for (uint index = 0; i < 255; index += incrementValue)
               {
		        double tmp = _gammaLut[index >> 16] / 65536.0;
                double j = i/255.0;
                str1 = j.ToString();
                str2 = tmp.ToString();
                outputFile.WriteLine(str1 + "; " + str2);
                i++;
               }
               outputFile.Flush();
               outputFile.Close();
            }
		}
    }
}
