/*
 * A concrete, Serializable subclass that gives a string-to-Sprite SerializableDictionary a
 * non-generic type.
 */
using System;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class StringSpriteDictionary: SerializableDictionary<string,Sprite> {

    }
}
