// Stand-in for the NetOffice core (COMObject) and LateBindingApi.Core: there is no COM on this
// machine, so the wrappers are plain objects and Initialize has nothing to bind. A wrapper made
// from another object (new MailItem(item), new Explorer(null, context)) shares that object's state,
// as two COM wrappers of one Outlook object do.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace NetOffice
{
    public class COMObject : IDisposable
    {
        internal Dictionary<string, object> State = new Dictionary<string, object>();

        public COMObject() { }

        public COMObject(COMObject replacedObject) : this(null, replacedObject) { }

        public COMObject(COMObject parentObject, object comProxy)
        {
            if (comProxy is COMObject other) State = other.State;
        }

        public bool IsDisposed { get; private set; }

        internal T Get<T>([CallerMemberName] string name = null) => State.TryGetValue(name, out var value) ? (T)value : default(T);

        internal void Set(object value, [CallerMemberName] string name = null) => State[name] = value;

        internal T Lazy<T>(Func<T> create, [CallerMemberName] string name = null)
        {
            if (!State.TryGetValue(name, out var value)) State[name] = value = create();
            return (T)value;
        }

        internal void On(Delegate handler, string name) => State[name] = Delegate.Combine(Get<Delegate>(name), handler);

        internal void Off(Delegate handler, string name) => State[name] = Delegate.Remove(Get<Delegate>(name), handler);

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
