// Stand-in for EnhancedUI.EnhancedScroller (a list view for Unity's ScrollRect): ReloadData asks
// its delegate for the number of cells, their sizes and each cell view, which the delegate makes
// with GetCellView from a cell prefab (a copy made by Instantiate, or a recycled one). Every cell
// is made, not only the visible ones; nothing is drawn. A new delegate reloads at the next
// Update. The scroll position is kept in content units and moves over time in Update when a jump
// asks for a tween.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);

        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);

        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public int dataIndex;
        public bool active;

        public virtual void RefreshCellView()
        {
        }
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum CellViewPositionEnum
        {
            Before,
            After
        }

        public CellViewVisibilityChangedDelegate cellViewVisibilityChanged;

        private IEnhancedScrollerDelegate m_Delegate;
        private readonly List<EnhancedScrollerCellView> m_ActiveCellViews = new List<EnhancedScrollerCellView>();
        private readonly List<EnhancedScrollerCellView> m_RecycledCellViews = new List<EnhancedScrollerCellView>();
        private readonly Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView> m_PrefabOf = new Dictionary<EnhancedScrollerCellView, EnhancedScrollerCellView>();
        private readonly List<float> m_CellSizes = new List<float>();
        private float m_ScrollPosition;
        private float m_TweenFrom;
        private float m_TweenTo;
        private float m_TweenTime;
        private float m_TweenElapsed = -1f;
        private bool m_ReloadData;

        public IEnhancedScrollerDelegate Delegate
        {
            get { return m_Delegate; }
            // A new delegate's cells are built at the next Update, unless ReloadData comes first.
            set { m_Delegate = value; m_ReloadData = true; }
        }

        public int NumberOfCells
        {
            get { return m_Delegate == null ? 0 : m_Delegate.GetNumberOfCells(this); }
        }

        // Sum of the cell sizes: the farthest the list can scroll.
        public float ScrollSize
        {
            get
            {
                float size = 0f;
                foreach (float cellSize in m_CellSizes)
                {
                    size += cellSize;
                }
                return size;
            }
        }

        public float ScrollPosition
        {
            get { return m_ScrollPosition; }
            set
            {
                m_ScrollPosition = Mathf.Clamp(value, 0f, ScrollSize);
                m_TweenElapsed = -1f;
            }
        }

        private ScrollRect ScrollRect
        {
            get { return GetComponent<ScrollRect>() ?? gameObject.AddComponent<ScrollRect>(); }
        }

        private void Awake()
        {
            // The scroller works on a ScrollRect on its own object, as the scenes set it up.
            if (GetComponent<ScrollRect>() == null)
            {
                gameObject.AddComponent<ScrollRect>();
            }
        }

        private void Update()
        {
            if (m_ReloadData)
            {
                ReloadData();
            }
            if (m_TweenElapsed < 0f)
            {
                return;
            }
            m_TweenElapsed += Time.deltaTime;
            float t = m_TweenTime <= 0f ? 1f : Mathf.Clamp01(m_TweenElapsed / m_TweenTime);
            m_ScrollPosition = Mathf.Lerp(m_TweenFrom, m_TweenTo, t);
            if (t >= 1f)
            {
                m_TweenElapsed = -1f;
            }
        }

        // Recycles the cells shown, then asks the delegate for every cell anew;
        // scrollPositionFactor (0..1) places the scroll position within the list.
        public void ReloadData(float scrollPositionFactor = 0f)
        {
            m_ReloadData = false;
            RecycleAllCellViews();
            m_CellSizes.Clear();
            if (m_Delegate == null)
            {
                ScrollPosition = 0f;
                return;
            }
            int count = m_Delegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++)
            {
                m_CellSizes.Add(m_Delegate.GetCellViewSize(this, i));
            }
            for (int i = 0; i < count; i++)
            {
                EnhancedScrollerCellView cellView = m_Delegate.GetCellView(this, i, i);
                if (cellView == null)
                {
                    continue;
                }
                cellView.dataIndex = i;
                cellView.active = true;
                cellView.transform.SetAsLastSibling();
                cellView.gameObject.SetActive(true);
                m_ActiveCellViews.Add(cellView);
                if (cellViewVisibilityChanged != null)
                {
                    cellViewVisibilityChanged(cellView);
                }
            }
            ScrollPosition = Mathf.Clamp01(scrollPositionFactor) * ScrollSize;
        }

        // A recycled view made from the same prefab when there is one, else a new copy.
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            for (int i = 0; i < m_RecycledCellViews.Count; i++)
            {
                EnhancedScrollerCellView recycled = m_RecycledCellViews[i];
                if (recycled == null)
                {
                    m_RecycledCellViews.RemoveAt(i--);
                    continue;
                }
                if (m_PrefabOf[recycled] == cellPrefab)
                {
                    m_RecycledCellViews.RemoveAt(i);
                    return recycled;
                }
            }
            GameObject copy = Instantiate(cellPrefab.gameObject);
            copy.transform.SetParent(ScrollRect.content, false);
            EnhancedScrollerCellView cellView = copy.GetComponent<EnhancedScrollerCellView>();
            m_PrefabOf[cellView] = cellPrefab;
            return cellView;
        }

        public void RefreshActiveCellViews()
        {
            foreach (EnhancedScrollerCellView cellView in m_ActiveCellViews.ToArray())
            {
                if (cellView != null)
                {
                    cellView.RefreshCellView();
                }
            }
        }

        // Distance from the start of the list to the start (Before) or end (After) of the cell.
        public float GetScrollPositionForDataIndex(int dataIndex, CellViewPositionEnum insertPosition)
        {
            int last = insertPosition == CellViewPositionEnum.Before ? dataIndex : dataIndex + 1;
            float position = 0f;
            for (int i = 0; i < last && i < m_CellSizes.Count; i++)
            {
                position += m_CellSizes[i];
            }
            return position;
        }

        public void JumpToDataIndex(int dataIndex, float tweenTime = 0f)
        {
            float target = GetScrollPositionForDataIndex(dataIndex, CellViewPositionEnum.Before);
            if (tweenTime <= 0f)
            {
                ScrollPosition = target;
                return;
            }
            m_TweenFrom = m_ScrollPosition;
            m_TweenTo = target;
            m_TweenTime = tweenTime;
            m_TweenElapsed = 0f;
        }

        private void RecycleAllCellViews()
        {
            foreach (EnhancedScrollerCellView cellView in m_ActiveCellViews)
            {
                if (cellView == null)
                {
                    continue;
                }
                cellView.active = false;
                if (cellViewVisibilityChanged != null)
                {
                    cellViewVisibilityChanged(cellView);
                }
                cellView.gameObject.SetActive(false);
                if (m_PrefabOf.ContainsKey(cellView))
                {
                    m_RecycledCellViews.Add(cellView);
                }
            }
            m_ActiveCellViews.Clear();
        }
    }
}
