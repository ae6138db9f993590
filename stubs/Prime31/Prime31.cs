// Stand-in: the namespace Prime31 (Prime31 plug-ins) that src imports; nothing from it is used.
namespace Prime31
{
	public class Prime31
	{
	}
}
