/*
 * Checks the C math functions against values that are exact or correct to 12 decimals, including
 * cases where C differs from .NET's defaults.
 */
using System;
using Xunit;

public class MathFunctionsTests
{
    [Fact]
    public void FmaxFminFmod()
    {
        Assert.Equal(3.0, MathFunctions.fmax(-2.0, 3.0));
        Assert.Equal(-2.0, MathFunctions.fmin(-2.0, 3.0));
        // fmod keeps the sign of the dividend: -7 = -2 * 3 - 1, so the result is -1.
        Assert.Equal(-1.0, MathFunctions.fmod(-7.0, 3.0));
    }

    [Fact]
    public void Trigonometry()
    {
        Assert.Equal(0.5, MathFunctions.sin(Math.PI / 6), 12);
        Assert.Equal(1.0, MathFunctions.tan(Math.PI / 4), 12);
        Assert.Equal(3 * Math.PI / 4, MathFunctions.atan2(1.0, -1.0), 12);
    }

    [Fact]
    public void CeilFloorRoundOnANegativeHalf()
    {
        Assert.Equal(-2.0, MathFunctions.ceil(-2.5));
        Assert.Equal(-3.0, MathFunctions.floor(-2.5));
        // C rounds halves away from zero, taking -2.5 to -3 and 2.5f to 3. Math.Round's default
        // would give -2 and 2.
        Assert.Equal(-3.0, MathFunctions.round(-2.5));
        Assert.Equal(3.0f, MathFunctions.roundf(2.5f));
    }

    [Fact]
    public void ExpLogPow()
    {
        Assert.Equal(2.0, MathFunctions.log(MathFunctions.exp(2.0)), 12);
        Assert.Equal(3.0, MathFunctions.log10(1000.0), 12);
        Assert.Equal(1024.0, MathFunctions.pow(2.0, 10.0));
    }

    [Fact]
    public void RemainderDiffersFromFmod()
    {
        // remainder rounds 5 / 3 to the nearest quotient, 2, so 5 - 6 = -1. fmod truncates the
        // quotient to 1, giving 2.
        Assert.Equal(-1.0, MathFunctions.remainder(5.0, 3.0));
        Assert.Equal(2.0, MathFunctions.fmod(5.0, 3.0));
    }

    [Fact]
    public void Sqrt()
    {
        Assert.Equal(1.5, MathFunctions.sqrt(2.25));
    }

    [Fact]
    public void Classification()
    {
        // The classifiers answer with an int, 1 or 0, and NaN counts as not infinite.
        Assert.Equal(1, MathFunctions.__isnan(double.NaN));
        Assert.Equal(0, MathFunctions.isnan(1.0));
        Assert.Equal(1, MathFunctions.isinf(double.PositiveInfinity));
        Assert.Equal(0, MathFunctions.__isinf(double.NaN));
        Assert.Equal(0, MathFunctions.isfinite(double.NegativeInfinity));
        Assert.Equal(1, MathFunctions.__isfinite(1.0));
    }
}
