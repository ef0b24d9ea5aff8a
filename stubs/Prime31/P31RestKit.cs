// Stands in for Prime31's P31RestKit namespace, which the game imports but uses no type of: a using
// directive needs its namespace to exist.
namespace P31RestKit { public static class NamespaceMarker { } }
