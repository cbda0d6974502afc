// Namespaces that game files import although none of their types is part of this build
// (DWATTHelper: Content; FailPopupHandler: Localize; StarBoxPopupHandler: E2DForm).
namespace PriveLio.Content
{
}

namespace PriveLio.Localize
{
}

namespace PriveLio.E2DForm
{
}
