/*
 * Pairs a value holder that raises an event on every assignment with a read-only wrapper. The
 * wrapper reads the same value and re-raises the holder's event to its own listeners.
 */
namespace Belretec.Common
{
    public class VariableWithChangingEvent<T>
    {
        private bool isInited;

        public event ChangingListener Changing;

        public delegate void ChangingListener(T newValue);

        public T Value { get; private set; }

        /// <summary>
        /// Listeners run before Value is replaced, so inside a handler Value still holds the old
        /// value and the argument holds the new one. IsInited turns true after the first call, even
        /// when the same value is set.
        /// </summary>
        public void SetValue(T newValue)
        {
            if (this.Changing != null)
            {
                this.Changing(newValue);
            }
            this.Value = newValue;
            this.isInited = true;
        }

        public bool IsInited
        {
            get
            {
                return this.isInited;
            }
        }
    }

    public class ReadOnlyVariableWithChangingEvent<T>
    {
        private VariableWithChangingEvent<T> variable;
        public delegate void ChangingListener(T newValue);

        public event ChangingListener Changing;

        /// <summary>
        /// Subscribes in the constructor and never unsubscribes. The wrapped variable keeps this
        /// wrapper reachable through its event.
        /// </summary>
        public ReadOnlyVariableWithChangingEvent(VariableWithChangingEvent<T> variable)
        {
            this.variable = variable;
            variable.Changing += this.OnChange;
        }

        public T Value
        {
            get
            {
                return variable.Value;
            }
        }

        private void OnChange(T value)
        {
            if (this.Changing != null)
            {
                this.Changing(value);
            }
        }
    }
}
