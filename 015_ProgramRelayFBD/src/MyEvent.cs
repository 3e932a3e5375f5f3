/*
 * A serializable holder for a ValueChanged event whose subscribers are left out of serialization
 * and can all be dropped with Release.
 */
using System;

namespace ProgramRelayFBD {

    [Serializable]
    internal class MyEvent {

        [field: NonSerialized]
        public event ValueChangedEventHandler? ValueChanged;

        public void OnValueChanged(object source, EventArgs args) => ValueChanged?.Invoke(source, args);
        public void Release() => ValueChanged = default;

    }

}
