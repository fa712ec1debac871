/*
 * Hands out loggers: a shared one for this class, and one named after whichever type calls Get.
 */
using System.Diagnostics;
using System.Reflection;
using Services;

namespace BraleNia;

public class BraleNiaLoggerBuilder
{
    public static readonly Logger Shared = LoggerFactory<BraleNiaLoggerBuilder>.GetLogger<BraleNiaLoggerBuilder>();

    internal static Logger Get()
    {
        // Frame 1 is the caller of Get; any failure while walking the stack falls back to Shared.
        try { return LoggerFactory<BraleNiaLoggerBuilder>.GetLogger(new StackTrace().GetFrame(1).GetMethod().ReflectedType); }
        catch { return Shared; }
    }
}
