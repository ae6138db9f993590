// Stand-in: the namespace Holoville.HOTween (HOTween) that src imports; nothing from it is used.
namespace Holoville.HOTween
{
	public class HOTween
	{
	}
}
