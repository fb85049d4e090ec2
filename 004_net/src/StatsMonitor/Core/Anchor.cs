/*
 * Holds four Vector2 values (position, min, max and pivot), each built from the constructor's
 * floats taken as x, y pairs.
 */
using UnityEngine;

namespace StatsMonitor.Core {

    public class Anchor {

        public Vector2 position, min, max, pivot;

        public Anchor(float x, float y, float minX, float minY, float maxX, float maxY, float pivotX, float pivotY)
        {
            position = new Vector2(x, y);
            min = new Vector2(minX, minY);
            max = new Vector2(maxX, maxY);
            pivot = new Vector2(pivotX, pivotY);
        }
    }
}
