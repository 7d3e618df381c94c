// Stand-in for the iOS Security binding: the project imports the namespace but uses none of its members.
namespace Security
{
	static class SecurityNamespace
	{
	}
}
