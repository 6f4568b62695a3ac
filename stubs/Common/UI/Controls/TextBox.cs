// Plain stand-in of the host workbench: its text box with input constraints.
using System;
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Common.UI.Controls
{
    /// <summary>
    /// The workbench's text box: refuses typed characters that a constraint forbids and limits the
    /// text to the smallest maximum length of its constraints.
    /// </summary>
    public class TextBox : System.Windows.Forms.TextBox
    {
        private IUserInputConstraints[] userInputConstraints = new IUserInputConstraints[0];

        /// <summary>Completion provider of the workbench; not used by this stand-in.</summary>
        public object FinishProvider { get; set; }

        /// <summary>Suggestion provider of the workbench; not used by this stand-in.</summary>
        public object SolutionProvider { get; set; }

        /// <summary>The constraints the typed text must keep.</summary>
        public IUserInputConstraints[] UserInputConstraints
        {
            set
            {
                userInputConstraints = value ?? new IUserInputConstraints[0];
                int maxLength = 32767;
                foreach (IUserInputConstraints constraint in userInputConstraints)
                {
                    BasicUserInputConstraints basic = constraint as BasicUserInputConstraints;
                    if (basic != null && basic.MaxLength > 0 && basic.MaxLength < maxLength)
                    {
                        maxLength = basic.MaxLength;
                    }
                }
                MaxLength = maxLength;
                if (Text.Length > maxLength)
                {
                    Text = Text.Substring(0, maxLength);
                }
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar))
            {
                foreach (IUserInputConstraints constraint in userInputConstraints)
                {
                    BasicUserInputConstraints basic = constraint as BasicUserInputConstraints;
                    if (basic != null && basic.ForbiddenCharacters != null
                        && Array.IndexOf(basic.ForbiddenCharacters, e.KeyChar) >= 0)
                    {
                        e.Handled = true;
                    }
                }
            }
            base.OnKeyPress(e);
        }
    }
}
