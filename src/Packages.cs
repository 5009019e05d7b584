// Namespaces that UnitScreen (Godmode) and SelectMasterScreen (Utils) import but use nothing from:
// declared empty so that their using directives compile.
namespace Packages.Menu_Scripts.Godmode
{
}

namespace Packages.GameSourceCode.Utils
{
}
