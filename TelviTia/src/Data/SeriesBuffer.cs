using System;
using System.ComponentModel;
using System.Reflection;

namespace TelviTia.Data
{
    /// <summary>
    /// Records one property of a register into a fixed array, one sample per change of that
    /// property. Data keeps its size; End is the index the next sample goes to.
    /// </summary>
    public class SeriesBuffer<T>
    {
        private readonly string name;
        private readonly INotifyPropertyChanged register;
        private readonly string fieldName;
        private readonly PropertyInfo property;
        private readonly object sync = new object();
        private bool subscribed;
        private bool capturing;

        public T[] Data { get; }

        /// <summary>
        /// Callers may move it, for example back to 0 to overwrite the history.
        /// </summary>
        public int End { get; set; }

        public SeriesBuffer(string name, INotifyPropertyChanged register, string fieldName, uint size)
        {
            this.name = name;
            this.register = register;
            this.fieldName = fieldName;
            property = register.GetType().GetProperty(fieldName);
            Data = new T[size];
        }

        /// <summary>
        /// Subscribes to the register, if not yet done, and records from now on.
        /// </summary>
        public void Start()
        {
            lock (sync)
            {
                if (!subscribed)
                {
                    register.PropertyChanged += OnRegisterChanged;
                    subscribed = true;
                }
                capturing = true;
            }
        }

        /// <summary>
        /// Stays subscribed, but records nothing until the next Start.
        /// </summary>
        public void Pause()
        {
            lock (sync)
                capturing = false;
        }

        public void Stop()
        {
            lock (sync)
            {
                if (subscribed)
                {
                    register.PropertyChanged -= OnRegisterChanged;
                    subscribed = false;
                }
                capturing = false;
            }
        }

        public override string ToString()
        {
            return name;
        }

        private void OnRegisterChanged(object sender, PropertyChangedEventArgs e)
        {
            // An empty name means every property of the register changed.
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != fieldName)
                return;

            lock (sync)
            {
                // A full buffer takes no more samples.
                if (!capturing || End < 0 || End >= Data.Length)
                    return;

                Data[End] = (T)Convert.ChangeType(property.GetValue(register), typeof(T));
                End++;
            }
        }
    }
}
