// Stands in for the outside assets' namespaces that src imports but takes no type from (Glow, Mystic, Mystic.UI, I2.Loc,
// and HOTween's Plugins and Core.Easing).
namespace Glow { internal class NamespacePlaceholder { } }
namespace Mystic { internal class NamespacePlaceholder { } }
namespace Mystic.UI { internal class NamespacePlaceholder { } }
namespace I2.Loc { internal class NamespacePlaceholder { } }
namespace Holoville.HOTween.Plugins { internal class NamespacePlaceholder { } }
namespace Holoville.HOTween.Core.Easing { internal class NamespacePlaceholder { } }
