// Stands in for the outside assets' namespaces that src imports but takes no type from (Glow, Mystic, Mystic.UI, I2.Loc).
namespace Glow { internal class NamespacePlaceholder { } }
namespace Mystic { internal class NamespacePlaceholder { } }
namespace Mystic.UI { internal class NamespacePlaceholder { } }
namespace I2.Loc { internal class NamespacePlaceholder { } }
