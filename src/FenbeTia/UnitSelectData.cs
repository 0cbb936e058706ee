/*
 * Request passed to the unit select popup: optional deck-type and equip-type filter lists, and a
 * UnityEvent that receives the chosen unit ID. All three fields are serialized, so the request can
 * be set up in the inspector.
 */
using ObvaTro;

namespace FenbeTia
{
    /// <summary>
    /// Concrete subclass of UnityEvent&lt;int&gt;, so that Unity can serialize the event as a
    /// field.
    /// </summary>
    [System.Serializable]
    public class UnitSelectAction : UnityEngine.Events.UnityEvent<int>
    {
    }

    [System.Serializable]
    public struct UnitSelectData
    {
        [UnityEngine.SerializeField] private System.Collections.Generic.List<DECK_TYPE> m_lstDeckTypes;
        [UnityEngine.SerializeField] private System.Collections.Generic.List<EQUIP_TYPE> m_lstEquipTypes;
        [UnityEngine.SerializeField] private UnitSelectAction m_onSelected;

        public UnitSelectData(
            System.Collections.Generic.List<DECK_TYPE> argDeckTypes, 
            System.Collections.Generic.List<EQUIP_TYPE> argEquipTypes,
            UnitSelectAction argOnSelected)
        {
            m_lstDeckTypes = argDeckTypes;
            m_lstEquipTypes = argEquipTypes;
            m_onSelected = argOnSelected;
        }

        public System.Collections.Generic.List<DECK_TYPE> deckTypes { get { return m_lstDeckTypes; } }
        public System.Collections.Generic.List<EQUIP_TYPE> equipTypes { get { return m_lstEquipTypes; } }
        public UnitSelectAction onSelected { get { return m_onSelected; } }

        /// <summary>
        /// Replaces the equip filter. Null or empty input clears an existing list but keeps it
        /// non-null, and UIUnitSelect then lets no unit pass; only a null list turns the filter
        /// off. Because this is a struct, a newly created list is stored only in the instance it is
        /// called on.
        /// </summary>
        public void SetEquipTypes(params EQUIP_TYPE[] argEquipTypes)
        {
            if (argEquipTypes == null || argEquipTypes.Length <= 0)
            {
                if (m_lstEquipTypes != null)
                    m_lstEquipTypes.Clear();

                return;
            }

            if (m_lstEquipTypes == null)
                m_lstEquipTypes = new System.Collections.Generic.List<EQUIP_TYPE>();
            else
                m_lstEquipTypes.Clear();

            for (int i = 0, count = argEquipTypes.Length; i < count; ++i)
            {
                m_lstEquipTypes.Add(argEquipTypes[i]);
            }
        }
    }
}
