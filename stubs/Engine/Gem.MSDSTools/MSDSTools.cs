// Stands in for the Gem.MSDSTools package: src only imports the namespace (`using Gem.MSDSTools;`) and calls nothing in it.
namespace Gem.MSDSTools
{
	static class NamespaceMarker { }
}
