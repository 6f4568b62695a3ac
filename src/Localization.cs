/*
 * Declares a public class whose only member is an empty default constructor.
 */
namespace Siemens.Welrator.Hmi.Utah.Library
{
public class Localization
{
	#region construction and termination
	public Localization()
	{
	}
	#endregion
}

}
