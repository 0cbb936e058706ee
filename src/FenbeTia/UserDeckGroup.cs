/*
 * Groups one deck per deck type under a shared deck ID and creates decks on demand. The dictionary
 * uses DeckTypeComparer, which compares deck types by value and hashes each by its integer value.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace FenbeTia
{
    [System.Serializable]
    public class DeckTypeComparer : IEqualityComparer<DECK_TYPE>
    {
        public bool Equals(DECK_TYPE x, DECK_TYPE y)
        {
            return x == y;
        }

        public int GetHashCode(DECK_TYPE obj)
        {
            return (int)obj;
        }

        internal static readonly DeckTypeComparer Instance = new DeckTypeComparer();
    }

    [System.Serializable]
    public class UserDeckGroup
    {
        private int m_iDeckID;
        private Dictionary<DECK_TYPE, UserDeck> m_dicTypeDeck = new Dictionary<DECK_TYPE, UserDeck>(DeckTypeComparer.Instance);

        public UserDeckGroup(int argDeckID)
        {
            m_iDeckID = argDeckID;
        }

        public int deckID
        {
            get { return m_iDeckID; }
        }

        public Dictionary<DECK_TYPE, UserDeck> deckTypes
        {
            get { return m_dicTypeDeck; }
        }

        /// <summary>
        /// NONE gives null. With argCreate set, a missing deck is created with a member count of 0,
        /// so it gets its type's default maximum, and is stored for later calls.
        /// </summary>
        public UserDeck GetDeck(DECK_TYPE argType, bool argCreate)
        {
            if (argType == DECK_TYPE.NONE)
                return null;

            UserDeck deck = null;
            m_dicTypeDeck.TryGetValue(argType, out deck);

            if (deck == null && argCreate)
            {
                deck = new UserDeck(deckID, argType, 0);
                m_dicTypeDeck[argType] = deck;
            }

            return deck;
        }

        /// <summary>
        /// Returns true if any deck in the group holds the ID; null decks are skipped.
        /// </summary>
        public bool IsMember(int argUnitID)
        {
            foreach (UserDeck deck in m_dicTypeDeck.Values)
            {
                if (deck == null) continue;

                if (deck.IsMember(argUnitID))
                    return true;
            }

            return false;
        }
    }
}
