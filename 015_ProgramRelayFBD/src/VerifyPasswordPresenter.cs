/*
 * Checks an entered value against the password given to the constructor and exposes the outcome as
 * a boxed bool in Result, false until Aply runs.
 */
using System;

namespace ProgramRelayFBD
{
    internal class VerifyPasswordPresenter : IChangeValuePresenter
    {
        public VerifyPasswordPresenter(String password)
        {
            this.password = password;
        }

        bool result;
        String password;

        #region IChangeValuePresenter Members

        public String Title
        {
            get { return Properties.Resources.String405; }
        }

        public String TextInput
        {
            get { return Properties.Resources.String406; }
        }

        public object Result
        {
            get { return result; }
        }

        public void Aply(string textValue, Type typeValue)
        {
            if (typeValue != typeof(String))
                throw new ArgumentException(Properties.Resources.String407);

            // Ordinal comparison is case-sensitive and culture-independent, so "Abc" and "abc" do
            // not match.
            result = String.Equals(textValue, password, StringComparison.Ordinal);
        }
        #endregion
    }
}
