using System;

namespace torneTec.SetupGen.MasterSetup.Base.Events
{
    /// <summary>
    /// Event data carrying one value.
    /// </summary>
    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
