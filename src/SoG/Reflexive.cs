namespace Reflexive.Tools
{
    /// <summary>The core access system under its library name; the same static shortcuts as SoG.CAS.</summary>
    public class CoreAccessSystem : SoG.CAS
    {
    }
}

namespace Reflexive.Input { }
namespace Reflexive.Shapes { }
namespace Reflexive.Colors { }
namespace Reflexive.Text { }
namespace Reflexive.SpatialManagement { }
namespace Reflexive.Memory { }
namespace Reflexive.Xml { }
