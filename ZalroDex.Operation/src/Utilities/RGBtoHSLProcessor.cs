/*
 * Converts a color held as a packed integer, red in the high byte and blue in the low, to hue,
 * saturation and lightness and back. Setting SolidColorValue unpacks the channels into 0 to 1
 * fractions and derives HSL from them. Setting H, S or L rebuilds the channels and repacks the
 * integer, unless InitializationMode is on, in which case only the stored component changes.
 */
using System;

namespace ZalroDex.Operation.Utilities
{
  public class RGBtoHSLProcessor
  {
    private double _r;
    private double _g;
    private double _b;
    private double _h;
    private double _s;
    private double _l;
    private const int Pow2X16 = 65536;
    private const int Pow2X8 = 256;

    /// <summary>
    /// Stores the RGB byte in an intiger
    /// </summary>
    private int _solidColorValue;

    public int SolidColorValue
    {
      get => _solidColorValue;
      set
      {
        _solidColorValue = value;
        ExtractRGB();
        CalculateHSL();
      }
    }
    /// <summary>
    /// While true, the H, S and L setters only store their value, so several can be set without the
    /// packed value being recomputed between them.
    /// </summary>
    public bool InitializationMode { get; set; }

    public byte R => (byte)(_r * 255);

    public byte G => (byte)(_g * 255);

    public byte B => (byte)(_b * 255);

    /// <summary>
    /// Hue
    /// </summary>
    public int H
    {
      get
      {
        // Hue is stored as a fraction of a turn. A red-dominant color with blue above green gives
        // a negative fraction, which is wrapped here into 0 to 359.
        var hue = (int)(_h * 360);
        if (hue < 0)
          hue += 360;
        return hue;
      }
      set
      {
        _h = value / 360.0;
        if(!InitializationMode)
        {
          CalculateRGB();
          IntegrateRGB();
        }
      }
    }

    /// <summary>
    /// Saturation
    /// </summary>
    public int S
    {
      get => (int)(_s * 100);
      set
      {
        _s = value/100.0;
        if (!InitializationMode)
        {
          CalculateRGB();
          IntegrateRGB();
        }
      }
    }

    /// <summary>
    /// Luminance
    /// </summary>
    public int L
    {
      get => (int)(_l * 100);
      set
      {
        _l = value/100.0;
        if (!InitializationMode)
        {
          CalculateRGB();
          IntegrateRGB();
        }
      }
    }

    /// <summary>
    /// Extraction
    /// </summary>
    private void ExtractRGB()
    {
      // Example: 3368601 (0x336699) gives red 3368601/65536 = 51, tempA 26265, green 26265/256 =
      // 102 and blue 153, stored as 0.2, 0.4 and 0.6.
      var tempA = _solidColorValue % Pow2X16;
      _r = (Math.Floor((double)(_solidColorValue / Pow2X16))) / 255;
      var tempB = tempA % Pow2X8;
      _g = (Math.Floor((double)tempA / Pow2X8)) / 255;
      _b = ((tempB % Pow2X8) / 255.0);
    }

    /// <summary>
    /// RGB Integration
    /// </summary>
    private void IntegrateRGB()
    {
      var r = (int)(_r * 255);
      var g = (int)(_g * 255);
      var b = (int)(_b * 255);
      // Channels are truncated, not rounded, when scaled back to 0 to 255.
      _solidColorValue = b + (g * Pow2X8) + (r * Pow2X16);
    }

    /// <summary>
    /// HSL
    /// </summary>
    private void CalculateHSL()
    {
      var max = Math.Max(Math.Max(_r, _g), _b);
      var min = Math.Min(Math.Min(_r, _g), _b);
      // For 0.2, 0.4, 0.6: lightness is 0.4 and saturation is 0.4/0.8 = 0.5. Blue is the max, so
      // hue is (4 - 0.5)/6, read back as 210 degrees.
      _l = (max + min) / 2;

      // Achromatic RGB values
      if (Equals(min, max))
      {
        // Zero hue
        _s = 0;
        _h = 0;
      }
      else
      {
        // Calculate _saturation
        if (_l < 0.5)
        {
          _s = (max - min) / (max + min);
        }
        else
        {
          _s = (max - min) / (2 - max - min);
        }

        // Calculate _hue
        if (Equals(_r, max))
        {
          _h = (_g - _b) / (max - min);
        }
        else if (Equals(_g, max))
        {
          _h = 2f + (_b - _r) / (max - min);
        }
        else if (Equals(_b, max))
        {
          _h = 4f + (_r - _g) / (max - min);
        }
        _h /= 6;
      }
    }

    /// <summary>
    /// RGB
    /// </summary>
    private void CalculateRGB()
    {
      if (Equals(_s, 0))
      {
        // Achromatic color (gray scale)
        _r = _l;
        _g = _l;
        _b = _l;
      }
      else
      {
        double temp2;

        // Temporary Variable Calculations
        if (_l < 0.5)
        {
          temp2 = _l * (1 + _s);
        }
        else
        {
          temp2 = (_l + _s - (_l * _s));
        }

        var temp1 = 2 * _l - temp2;

        // Each channel samples the hue shifted by a third of a turn, wrapped into 0 to 1. For hue
        // 0.5833, saturation 0.5 and lightness 0.4, temp2 is 0.6 and temp1 is 0.2, and the
        // channels come back as 0.2, 0.4 and 0.6.
        var tr = ScaleValue(_h + (1 / 3.0));
        var tg = ScaleValue(_h);
        var tb = ScaleValue(_h - (1 / 3.0));

        // Calculate Red  
        _r = CalculateColor(tr, temp1, temp2);
        // Calculate Green  
        _g = CalculateColor(tg, temp1, temp2);
        // Calculate Blue
        _b = CalculateColor(tb, temp1, temp2);
      }
    }

    /// <summary>
    /// Scaling for HSL
    /// </summary>
    private double ScaleValue(double input)
    {
      var value = input;
      if (value < 0)
        value++;
      if (value > 1)
        value--;
      return value;
    }

    /// <summary>
    /// Color Calculation
    /// </summary>
    private double CalculateColor(double input, double temp1, double temp2)
    {
      double value;

      if ((6.0 * input) < 1.0)
        value = (temp1 + (temp2 - temp1) * 6.0 * input);
      else if ((2.0 * input) < 1.0)
        value = (temp2);
      else if ((3.0 * input) < 2.0)
        value = (temp1 + (temp2 - temp1) * ((2.0 / 3.0) - input) * 6.0);
      else
        value = (temp1);
      return value;
    }
  }
}
