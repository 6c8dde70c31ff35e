// Namespaces imported by UIWindow and UISystem; nothing is declared in them.
namespace GeneralTypes
{
}

namespace GameDefine
{
}
