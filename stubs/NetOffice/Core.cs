// Stand-in for the NetOffice core (COMObject) and LateBindingApi.Core: there is no COM on this
// machine, so the wrappers are plain objects and Initialize has nothing to bind.
using System;

namespace NetOffice
{
    public class COMObject : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public virtual void Dispose()
        {
            IsDisposed = true;
        }
    }
}

namespace LateBindingApi.Core
{
    public static class Factory
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            IsInitialized = true;
        }
    }
}
