/*
 * Orders Set objects for sorting: melds before unmatched sets, same-type melds by the rank of
 * their first card, and mixed GROUP/RUN pairs by the type preferred at construction.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy.game {
    public class SetComparer : IComparer<Set> {
        private Set.Type type;

        public SetComparer(Set.Type type) {
            this.type = type;
        }

        /// <summary>
        /// Melds come before unmatched cards; same-type melds order by first card rank, and mixed
        /// GROUP/RUN order follows the preferred type given to the constructor.
        /// </summary>
        public int Compare(Set left, Set right) {
            if (left.type != Set.Type.NONE && right.type == Set.Type.NONE)
                return -1;
            if (left.type == Set.Type.NONE && right.type != Set.Type.NONE)
                return 1;
            if (left.type == right.type && left.type != Set.Type.NONE)
                return (int)left.cards[0].Rank - (int)right.cards[0].Rank;

            // This point is reached only for a mixed GROUP/RUN pair or for two NONE sets. Two NONE
            // sets, or a mixed pair when the preferred type is neither GROUP nor RUN, end at 0.
            if (type == Set.Type.GROUP) {
                if (left.type == Set.Type.GROUP && right.type == Set.Type.RUN) {
                    return -1;
                }
                if (left.type == Set.Type.RUN && right.type == Set.Type.GROUP) {
                    return 1;
                }
            } else if (type == Set.Type.RUN) {
                if (left.type == Set.Type.RUN && right.type == Set.Type.GROUP) {
                    return -1;
                }
                if (left.type == Set.Type.GROUP && right.type == Set.Type.RUN) {
                    return 1;
                }
            }

            return 0;
        }
    }
}
