/*
 * Names two ways a list's items may be delimited: prefixed or separated.
 */
namespace Platform.Net
{
	public enum NetListSeperationType
	{
		Prefixed,
		Seperated
	}
}
