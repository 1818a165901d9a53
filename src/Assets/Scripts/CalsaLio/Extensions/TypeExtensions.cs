/*
 * Declares a static extension class that holds no members.
 */
namespace CalsaLio.Utils.Extensions
{
	public static class TypeExtensions
	{
	}
}
