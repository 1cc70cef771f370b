// Stands in for HOTween's Plugins and Core.Easing namespaces, which src imports but takes no type from.
namespace Holoville.HOTween.Plugins { internal class NamespacePlaceholder { } }
namespace Holoville.HOTween.Core.Easing { internal class NamespacePlaceholder { } }
