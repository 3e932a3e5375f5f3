/*
 * Provides one shared main-form state object, created once when the type initializes, whose
 * update-program handler takes no action on the form.
 */
namespace ProgramRelayFBD
{
    internal sealed class DeserializedMainFormState : BaseMainFormState
    {
        #region Instance

        public static BaseMainFormState Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion

        #region Traits.

        /// <summary>
        /// Private so that _instance stays the only object of this type.
        /// </summary>
        private DeserializedMainFormState()
        {

        }

        #endregion

        #region Implementation

        internal override void HandleUpdateProgram(Form1 form)
        {

        }

        #endregion

        #region Fields

        private static readonly BaseMainFormState _instance = new DeserializedMainFormState();

        #endregion

    }
}
