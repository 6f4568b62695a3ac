// Plain stand-in of the host workbench: constraints on what a user may type into a text field.
namespace Siemens.Welrator.Hmi.Utah.Common.Base
{
    /// <summary>A constraint on user input.</summary>
    public interface IUserInputConstraints
    {
    }

    /// <summary>Forbidden characters and a maximum length (0 = no limit).</summary>
    public class BasicUserInputConstraints : IUserInputConstraints
    {
        private readonly char[] forbiddenCharacters;
        private readonly int maxLength;

        public BasicUserInputConstraints(char[] forbiddenCharacters)
            : this(forbiddenCharacters, 0)
        {
        }

        public BasicUserInputConstraints(char[] forbiddenCharacters, int maxLength)
        {
            this.forbiddenCharacters = forbiddenCharacters ?? new char[0];
            this.maxLength = maxLength;
        }

        public char[] ForbiddenCharacters
        {
            get { return forbiddenCharacters; }
        }

        public int MaxLength
        {
            get { return maxLength; }
        }
    }
}
