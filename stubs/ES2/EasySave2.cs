// Stand-in: the namespace ES2Internal (Easy Save 2) that src imports; nothing from it is used.
namespace ES2Internal
{
	public class EasySave2
	{
	}
}
