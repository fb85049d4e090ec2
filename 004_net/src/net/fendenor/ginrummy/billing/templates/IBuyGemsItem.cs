/*
 * Declares one gem item: a settable ProxyProduct and its GameObject.
 */
using UnityEngine;

namespace net.fendenor.ginrummy.billing.templates
{
    public interface IBuyGemsItem
    {
        ProxyProduct Product { get; set; }
        GameObject GameObject { get; }
    }
}
