// Stand-in for 2D Toolkit: the tile map namespace, imported by the game but not used.
namespace tk2dRuntime.TileMap
{
	// A namespace with no type does not reach the compiled library, so one hidden type holds it.
	internal static class NamespaceHolder
	{
	}
}
