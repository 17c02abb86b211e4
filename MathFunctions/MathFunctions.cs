/*
 * Exposes C-style math routines as static methods. Each one forwards to System.Math or a plain
 * comparison, and the f-suffixed variants cast the double result back to float. The classification
 * helpers return 1 or 0 instead of bool. A static counter in RefCounter, guarded by a lock on its
 * type, counts references. The AddReference call that finds it at zero calls
 * libc.AcquireInitialization, and the ReleaseReference call that brings it back to zero calls
 * libc.ReleaseInitialization. When the module loads, the ModuleInitializer static constructor
 * takes a reference if none is held.
 */
using System;
using System.Runtime.CompilerServices;
using OpenSystem.C;

[ModuleScope]
public sealed class MathFunctions
{
    /// <summary>
    /// The &gt; comparison is false when the values are equal or either one is NaN, so value2 is
    /// returned in those cases: fmaxf(NaN, 1) gives 1 while fmaxf(1, NaN) gives NaN. The same holds
    /// for fmax and fmaxl.
    /// </summary>
    public static float fmaxf(float value1, float value2)
    {
        return value1 > value2 ? value1 : value2;
    }

    public static double fmax(double value1, double value2)
    {
        return value1 > value2 ? value1 : value2;
    }

    /// <summary>
    /// The l-suffixed variants take and return double, exactly like the unsuffixed ones, so
    /// fmaxl(a, b) always equals fmax(a, b).
    /// </summary>
    public static double fmaxl(double value1, double value2)
    {
        return value1 > value2 ? value1 : value2;
    }

    /// <summary>
    /// The &lt; comparison is false for NaN or for equal values, so value2 comes back: fminf(NaN,
    /// 2) gives 2, and fminf(0, -0) gives -0 because 0 &lt; -0 is false.
    /// </summary>
    public static float fminf(float value1, float value2)
    {
        return value1 < value2 ? value1 : value2;
    }

    public static double fmin(double value1, double value2)
    {
        return value1 < value2 ? value1 : value2;
    }

    public static double fminl(double value1, double value2)
    {
        return value1 < value2 ? value1 : value2;
    }

    /// <summary>
    /// The % operator truncates the quotient toward zero, so the result takes the sign of value1:
    /// fmodf(-7, 3) is -1 and fmodf(7, -3) is 1. A zero divisor gives NaN.
    /// </summary>
    public static float fmodf(float value1, float value2)
    {
        return value1 % value2;
    }

    public static double fmod(double value1, double value2)
    {
        return value1 % value2;
    }

    public static double fmodl(double value1, double value2)
    {
        return value1 % value2;
    }

    /// <summary>
    /// The float widens to double, Math.Acos computes in double, and the cast narrows the result.
    /// Inputs outside -1 to 1 give NaN.
    /// </summary>
    public static float acosf(float value)
    {
        return (float)Math.Acos(value);
    }

    public static double acos(double value)
    {
        return Math.Acos(value);
    }

    public static double acosl(double value)
    {
        return Math.Acos(value);
    }

    public static float asinf(float value)
    {
        return (float)Math.Asin(value);
    }

    public static double asin(double value)
    {
        return Math.Asin(value);
    }

    public static double asinl(double value)
    {
        return Math.Asin(value);
    }

    public static float atanf(float value)
    {
        return (float)Math.Atan(value);
    }

    public static double atan(double value)
    {
        return Math.Atan(value);
    }

    public static double atanl(double value)
    {
        return Math.Atan(value);
    }

    public static float atan2f(float value1, float value2)
    {
        return (float)Math.Atan2(value1, value2);
    }

    public static double atan2(double value1, double value2)
    {
        return Math.Atan2(value1, value2);
    }

    public static double atan2l(double value1, double value2)
    {
        return Math.Atan2(value1, value2);
    }

    public static float ceilf(float value)
    {
        return (float)Math.Ceiling(value);
    }

    public static double ceil(double value)
    {
        return Math.Ceiling(value);
    }

    public static double ceill(double value)
    {
        return Math.Ceiling(value);
    }

    public static float cosf(float value)
    {
        return (float)Math.Cos(value);
    }

    public static double cos(double value)
    {
        return Math.Cos(value);
    }

    public static double cosl(double value)
    {
        return Math.Cos(value);
    }

    public static float coshf(float value)
    {
        return (float)Math.Cosh(value);
    }

    public static double cosh(double value)
    {
        return Math.Cosh(value);
    }

    public static double coshl(double value)
    {
        return Math.Cosh(value);
    }

    /// <summary>
    /// Narrowing can overflow even when the double result is finite: expf(100) computes about
    /// 2.7e43 in double, which exceeds float's maximum of about 3.4e38, so the cast yields positive
    /// infinity.
    /// </summary>
    public static float expf(float value)
    {
        return (float)Math.Exp(value);
    }

    public static double exp(double value)
    {
        return Math.Exp(value);
    }

    public static double expl(double value)
    {
        return Math.Exp(value);
    }

    public static float floorf(float value)
    {
        return (float)Math.Floor(value);
    }

    public static double floor(double value)
    {
        return Math.Floor(value);
    }

    public static double floorl(double value)
    {
        return Math.Floor(value);
    }

    /// <summary>
    /// Math.Log returns negative infinity for 0 and NaN for negative inputs, and the cast keeps
    /// both values.
    /// </summary>
    public static float logf(float value)
    {
        return (float)Math.Log(value);
    }

    public static double log(double value)
    {
        return Math.Log(value);
    }

    public static double logl(double value)
    {
        return Math.Log(value);
    }

    public static float log10f(float value)
    {
        return (float)Math.Log10(value);
    }

    public static double log10(double value)
    {
        return Math.Log10(value);
    }

    public static double log10l(double value)
    {
        return Math.Log10(value);
    }

    public static float powf(float value1, float value2)
    {
        return (float)Math.Pow(value1, value2);
    }

    public static double pow(double value1, double value2)
    {
        return Math.Pow(value1, value2);
    }

    public static double powl(double value1, double value2)
    {
        return Math.Pow(value1, value2);
    }

    /// <summary>
    /// Math.IEEERemainder rounds the quotient to the nearest integer, unlike fmodf's truncation: 8
    /// / 3 is about 2.67, which rounds to 3, so the result is 8 - 9 = -1, whereas fmodf(8, 3) gives
    /// 2.
    /// </summary>
    public static float remainderf(float value1, float value2)
    {
        return (float)Math.IEEERemainder(value1, value2);
    }

    public static double remainder(double value1, double value2)
    {
        return Math.IEEERemainder(value1, value2);
    }

    public static double remainderl(double value1, double value2)
    {
        return Math.IEEERemainder(value1, value2);
    }

    /// <summary>
    /// AwayFromZero sends halfway cases outward: 2.5 becomes 3 and -2.5 becomes -3. Math.Round's
    /// default midpoint rule would give 2 and -2 instead.
    /// </summary>
    public static float roundf(float value)
    {
        return (float)Math.Round(value, MidpointRounding.AwayFromZero);
    }

    public static double round(double value)
    {
        return Math.Round(value, MidpointRounding.AwayFromZero);
    }

    public static double roundl(double value)
    {
        return Math.Round(value, MidpointRounding.AwayFromZero);
    }

    public static float sinf(float value)
    {
        return (float)Math.Sin(value);
    }

    public static double sin(double value)
    {
        return Math.Sin(value);
    }

    public static double sinl(double value)
    {
        return Math.Sin(value);
    }

    public static float sinhf(float value)
    {
        return (float)Math.Sinh(value);
    }

    public static double sinh(double value)
    {
        return Math.Sinh(value);
    }

    public static double sinhl(double value)
    {
        return Math.Sinh(value);
    }

    /// <summary>
    /// A negative input gives NaN, and sqrtf(-0) gives -0.
    /// </summary>
    public static float sqrtf(float value)
    {
        return (float)Math.Sqrt(value);
    }

    public static double sqrt(double value)
    {
        return Math.Sqrt(value);
    }

    public static double sqrtl(double value)
    {
        return Math.Sqrt(value);
    }

    public static float tanf(float value)
    {
        return (float)Math.Tan(value);
    }

    public static double tan(double value)
    {
        return Math.Tan(value);
    }

    public static double tanl(double value)
    {
        return Math.Tan(value);
    }

    public static float tanhf(float value)
    {
        return (float)Math.Tanh(value);
    }

    public static double tanh(double value)
    {
        return Math.Tanh(value);
    }

    public static double tanhl(double value)
    {
        return Math.Tanh(value);
    }

    /// <summary>
    /// Returns 1 only when the value is neither NaN nor positive or negative infinity, so 1.0f
    /// gives 1 and float.PositiveInfinity gives 0.
    /// </summary>
    public static int __isfinitef(float value)
    {
        return Single.IsNaN(value) || Single.IsInfinity(value) ? 0 : 1;
    }

    public static int __isfinite(double value)
    {
        return Double.IsNaN(value) || Double.IsInfinity(value) ? 0 : 1;
    }

    public static int __isfinitel(double value)
    {
        return Double.IsNaN(value) || Double.IsInfinity(value) ? 0 : 1;
    }

    /// <summary>
    /// Single.IsInfinity is true for both signs, so negative infinity also gives 1, and the sign is
    /// not reported.
    /// </summary>
    public static int __isinff(float value)
    {
        return Single.IsInfinity(value) ? 1 : 0;
    }

    public static int __isinf(double value)
    {
        return Double.IsInfinity(value) ? 1 : 0;
    }

    public static int __isinfl(double value)
    {
        return Double.IsInfinity(value) ? 1 : 0;
    }

    public static int __isnanf(float value)
    {
        return Single.IsNaN(value) ? 1 : 0;
    }

    public static int __isnan(double value)
    {
        return Double.IsNaN(value) ? 1 : 0;
    }

    public static int __isnanl(double value)
    {
        return Double.IsNaN(value) ? 1 : 0;
    }

    /// <summary>
    /// The alias forwards to the double-based helper. A float argument widens to double, which
    /// keeps NaN and infinity, so the result matches __isfinitef.
    /// </summary>
    [StrongAliasFor("__isfinite")]
    public static int isfinite(double value)
    {
        return __isfinite(value);
    }

    [StrongAliasFor("__isinf")]
    public static int isinf(double value)
    {
        return __isinf(value);
    }

    [StrongAliasFor("__isnan")]
    public static int isnan(double value)
    {
        return __isnan(value);
    }

    /// <summary>
    /// Pairs with ReleaseReference. Only the call that finds the count at zero triggers
    /// libc.AcquireInitialization.
    /// </summary>
    [SpecialName]
    public static void AddReference()
    {
        bool first;
        // The lock makes the read and increment one step across threads, so exactly one caller
        // among concurrent first calls sees a previous value of 0.
        lock (typeof(RefCounter))
        {
            first = RefCounter.count++ == 0;
        }
        // The acquire call runs after the lock is released; only the flag captured inside the lock
        // decides whether it happens.
        if (first)
        {
            libc.AcquireInitialization();
        }
    }

    /// <summary>
    /// Undoes one AddReference. Only the decrement that lands on zero triggers
    /// libc.ReleaseInitialization.
    /// </summary>
    [SpecialName]
    public static void ReleaseReference()
    {
        bool last;
        lock (typeof(RefCounter))
        {
            // The decrement and the test happen together under the lock, so a count going from 1
            // to 0 sets last exactly once.
            last = --RefCounter.count == 0;
        }
        if (last)
        {
            libc.ReleaseInitialization();
        }
    }
}

internal sealed class ModuleInitializer
{
    // Runs when the assembly loads; calling it runs the static constructor below.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Initialize()
    {
    }

    /// <summary>
    /// Runs once, before the type is first used. If the count is 0, AddReference raises it to 1 and
    /// performs the initialization. If a reference already exists, nothing is added.
    /// </summary>
    static ModuleInitializer()
    {
        bool unused;
        // The zero check and the later AddReference take the lock in separate sections.
        // AddReference still decides on its own whether it is the first reference.
        lock (typeof(RefCounter))
        {
            unused = RefCounter.count == 0;
        }
        if (unused)
        {
            MathFunctions.AddReference();
        }
    }
}

internal sealed class RefCounter
{
    /// <summary>
    /// Starts at 0 as a static int default, is shared by every caller above, and is only changed
    /// while the RefCounter type object is locked.
    /// </summary>
    public static int count;
}
