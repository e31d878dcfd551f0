// Stand-in for the host program's plug-in API: math namespaces, imported only.
namespace SMath.Math.Symbolic
{
    public static class Tuple { }
}

namespace SMath.Math.Numeric
{
    public static class NumericNamespace { }
}
