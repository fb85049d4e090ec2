/*
 * Feature names in lowercase snake case, so ToString gives those exact strings.
 */
namespace Wellezo.GinRummyPlus.Analytics {
    public enum FeatureType {
        private_table,
        auto_sort,
        chat,
        private_message
    }
}
