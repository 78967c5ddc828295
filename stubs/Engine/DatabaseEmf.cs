// Stand-in for the native parameters of the engine's EMF output (the picture of objects that
// dialogs show) and the native operator new/delete of the core's small native blocks. Compiled
// into the core.

/// <summary>
/// The native EMF output parameters: whether the text keeps its colour, the background colour
/// (as 0x00BBGGRR), whether the picture is square and whether lines keep their weights.
/// </summary>
internal struct mcsEmfParams
{
    public bool bUseColor;
    public int bgrColor;
    public bool bSquare;
    public bool bUseWidth;
}

internal unsafe partial class Module1
{
    /// <summary>The native operator new: a zeroed block.</summary>
    internal static void* @new(ulong size)
    {
        return NativeMethods.@new(size);
    }

    /// <summary>The native operator delete.</summary>
    internal static void delete(void* p)
    {
        NativeMethods.delete(p, 0);
    }

    /// <summary>Constructs the EMF parameters in place (the defaults: colour used).</summary>
    internal static mcsEmfParams* smc2cs_strcopy(mcsEmfParams* self)
    {
        self->bUseColor = true;
        return self;
    }

    internal static mcsEmfParams* smc2cs_strcopy(mcsEmfParams* target, mcsEmfParams* source)
    {
        *target = *source;
        return target;
    }

    internal static void smc_copy_struct(mcsEmfParams* target, mcsEmfParams* source)
    {
        *target = *source;
    }
}
