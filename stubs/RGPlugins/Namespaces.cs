// The game's scripts import these namespaces of the maker's libraries but use no type from them. A using
// directive needs its namespace to exist, so each holds one empty marker type.
namespace RG_VariableLib { public static class NamespaceMarker { } }

namespace Constants_CalmeFen { public static class NamespaceMarker { } }

namespace ProjectCommon.Managers { public static class NamespaceMarker { } }

namespace SolmeRen { public static class NamespaceMarker { } }
