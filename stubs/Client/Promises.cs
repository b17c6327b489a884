// Stand-in for the promise library (Promises): deferreds whose promises run their callbacks once settled, at once if already settled.
using System;
using System.Collections.Generic;

namespace Promises
{
    public class Promise<TValue, TError>
    {
        enum State { Pending, Resolved, Rejected }
        State state;
        TValue value;
        TError error;
        readonly List<Action<TValue>> done = new List<Action<TValue>>();
        readonly List<Action<TError>> fail = new List<Action<TError>>();

        public Promise<TValue, TError> Done(Action<TValue> callback)
        {
            if (state == State.Resolved) callback(value);
            else if (state == State.Pending) done.Add(callback);
            return this;
        }

        public Promise<TValue, TError> Done(Action callback) => Done(_ => callback());

        public Promise<TValue, TError> Fail(Action<TError> callback)
        {
            if (state == State.Rejected) callback(error);
            else if (state == State.Pending) fail.Add(callback);
            return this;
        }

        internal void Settle(bool resolved, TValue v, TError e)
        {
            if (state != State.Pending) return;
            state = resolved ? State.Resolved : State.Rejected;
            value = v;
            error = e;
            if (resolved) foreach (var c in done) c(v);
            else foreach (var c in fail) c(e);
            done.Clear();
            fail.Clear();
        }
    }

    public class Deferred<TValue, TError>
    {
        readonly Promise<TValue, TError> promise = new Promise<TValue, TError>();
        public void Resolve(TValue value) => promise.Settle(true, value, default);
        public void Reject(TError error) => promise.Settle(false, default, error);
        public Promise<TValue, TError> Promise() => promise;
    }

    public class Promise<TError>
    {
        readonly Promise<bool, TError> inner = new Promise<bool, TError>();

        public Promise<TError> Done(Action callback) { inner.Done(callback); return this; }

        public Promise<TError> Fail(Action<TError> callback) { inner.Fail(callback); return this; }

        internal void Settle(bool resolved, TError error) => inner.Settle(resolved, resolved, error);

        public static Promise<TError> Resolved()
        {
            var d = new Deferred<TError>();
            d.Resolve();
            return d.Promise();
        }
    }

    public class Deferred<TError>
    {
        readonly Promise<TError> promise = new Promise<TError>();
        public void Resolve() => promise.Settle(true, default);
        public void Reject() => promise.Settle(false, default);
        public void Reject(TError error) => promise.Settle(false, error);
        public Promise<TError> Promise() => promise;
    }
}
