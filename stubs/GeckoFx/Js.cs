// Stand-in for GeckoFx (the Gecko browser engine): the script context and script values, with only the members
// WinOfflineReader calls. No script engine is here: every evaluation gives an empty result.
using System;

namespace Gecko
{
    /// <summary>A scripting object of the engine (a window, an element) that a script can run against.</summary>
    public interface nsISupports
    {
    }

    public class AutoJSContext : IDisposable
    {
        public AutoJSContext(GeckoWindow window)
        {
        }

        /// <summary>Scripts are not run: the result is empty.</summary>
        public JsVal EvaluateScript(string script, nsISupports thisObject) => new JsVal();

        /// <summary>Scripts are not run: no result, so false with an empty string.</summary>
        public bool EvaluateScript(string script, nsISupports thisObject, out string result)
        {
            result = string.Empty;
            return false;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A script value; the stand-in's values are always empty (undefined).</summary>
    public struct JsVal
    {
        public bool IsDouble => false;

        public double AsDouble => 0;

        public bool ToBoolean() => false;

        public override string ToString() => string.Empty;
    }
}
