// The message processor imports these two namespaces but uses nothing from them; they are declared
// here, empty, so its usings resolve.
namespace Talrotro.OfficeTools.Common
{
}

namespace Talrotro.OfficeTools.Infrastructure.ComShim
{
}
