/*
 * Holds one value and raises Changed with the new value only when a set differs from the current
 * one under the type's default equality; the constructor's value raises nothing.
 */
using System;
using System.Collections.Generic;

namespace Game.Modules.Core.State
{
    public class StateStore<T> : IStateProvider<T>
    {
        private T _current;

        public T Current
        {
            get => _current;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_current, value))
                    return;

                _current = value;
                Changed?.Invoke(value);
            }
        }

        public event Action<T> Changed;

        public StateStore(T initialValue)
        {
            _current = initialValue;
        }
    }
}
