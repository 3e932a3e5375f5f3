/*
 * A bindable progress state: each setter stores its value and raises a property change, so bound
 * forms and panels follow Value, Text, MaxValue, the marquee flag and visibility. Outside code can
 * change Value only through Report, which clamps it into 0..MaxValue. Reset starts a new run with
 * a new text and maximum and puts Value back to zero.
 */
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// Модель представления прогресса, к которой привязываются формы и панели прогресса.
    /// </summary>
    public sealed class ProgressViewModel : MVP.BaseViewModel, IProgressPresenter
    {
        private int _value;
        private string _text;
        /// <summary>
        /// Until the first Reset, Report clamps into 0..100.
        /// </summary>
        private int _maxValue = 100;
        private bool _isMarqueStyle;
        private bool _progressVisibled;

        public int Value
        {
            get { return _value; }
            // Private, so callers must go through Report or Reset and cannot skip the clamp.
            private set
            {
                _value = value;
                // The setters do not compare old and new values, so every assignment raises a
                // change, even one that repeats the current value.
                OnPropertyChanged();
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged();
            }
        }

        public int MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                OnPropertyChanged();
            }
        }

        public bool IsMarqueStyle
        {
            get { return _isMarqueStyle; }
            set
            {
                _isMarqueStyle = value;
                OnPropertyChanged();
            }
        }

        public bool ProgressVisibled
        {
            get { return _progressVisibled; }
            set
            {
                _progressVisibled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Значение больше наибольшего приводится к наибольшему.
        /// </summary>
        public void Report(int value)
        {
            // Negative input goes to zero as well: with MaxValue 50, Report(70) gives 50,
            // Report(-5) gives 0 and Report(20) gives 20. With a negative MaxValue, such as -1,
            // the result is that maximum.
            Value = Math.Min(Math.Max(value, 0), _maxValue);
        }

        public void Reset(string text, int maxValue)
        {
            // The maximum is set first, then the text, then Value 0, so listeners see the new
            // maximum before the value returns to zero.
            MaxValue = maxValue;
            Text = text;
            Value = 0;
        }
    }
}
