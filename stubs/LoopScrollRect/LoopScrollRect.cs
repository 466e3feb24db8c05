// Stand-in for the LoopScrollRect library (infinite scroll list for Unity UI), written for this
// project: only the members the game's scripts use, running on the UnityEngine stand-in.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum LoopScrollRectDirection
    {
        Vertical,
        Horizontal,
    }

    /// <summary>
    /// Implemented by a cell's component to receive its item from LoopScrollArraySource.
    /// </summary>
    public interface IScrollCellContent<T>
    {
        void ScrollCellContent(int index, T data);
    }

    /// <summary>
    /// Base of the scroll list: cells for items itemTypeStart..itemTypeEnd-1, in order, under
    /// content. Positions run along the scroll axis (x, or -y for vertical) with the viewport at
    /// 0..its length; content.anchoredPosition is the content's start (its end if reversed).
    /// </summary>
    public abstract class LoopScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private const int MaxUpdatePasses = 64;

        public LoopScrollPrefabSource prefabSource = new LoopScrollPrefabSource();
        public int totalCount;
        private LoopScrollDataSource dataSource = LoopScrollSendIndexSource.Instance;
        public RectTransform content;
        public RectTransform viewport;
        public bool reverseDirection = false;
        public float threshold = 100;

        protected LoopScrollRectDirection direction = LoopScrollRectDirection.Horizontal;
        protected int itemTypeStart = 0;
        protected int itemTypeEnd = 0;
        protected float contentSpacing = 0;
        protected int contentConstraintCount = 1;
        protected GridLayoutGroup m_GridLayout = null;
        protected float m_ContentLeftPadding = 0;
        protected float m_ContentRightPadding = 0;

        private readonly List<RectTransform> cells = new List<RectTransform>();
        private readonly List<RectTransform> tempPool = new List<RectTransform>();

        protected abstract float GetSize(RectTransform item);
        protected abstract float GetDimension(Vector2 vector);
        protected abstract Vector2 GetVector(float value);
        protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);

        protected int CurrentLines
        {
            get { return (itemTypeEnd - itemTypeStart + contentConstraintCount - 1) / contentConstraintCount; }
        }

        protected virtual void Awake()
        {
            ReadLayout();
        }

        protected virtual void LateUpdate()
        {
            Refresh();
        }

        public void SetData<T>(IEnumerable<T> items)
        {
            T[] array = new List<T>(items).ToArray();
            dataSource = new LoopScrollArraySource<T>(array);
            totalCount = array.Length;
        }

        /// <summary>
        /// Always refills from item 0 with the along-axis offset reset; the library's RefillCells
        /// takes a start item and a content offset.
        /// </summary>
        public void RefillCells()
        {
            ReadLayout();
            ReturnToTempPool(true, cells.Count);
            ClearTempPool();
            itemTypeStart = 0;
            itemTypeEnd = 0;
            if (content != null)
            {
                // Drops the along-axis part of the position, keeping the cross one.
                Vector2 pos = content.anchoredPosition;
                content.anchoredPosition = pos - GetVector(GetDimension(pos));
            }
            Refresh();
        }

        /// <summary>
        /// Empty in this stub; the library's ScrollRect-based drag start records the starting
        /// positions and stops any ongoing scroll movement.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Here a drag moves the content by the pointer delta and clamps it at once, with no
        /// elastic overshoot and no inertia after release, unlike the library, whose movement type
        /// is elastic with inertia by default.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null)
                return;
            content.anchoredPosition += GetVector(GetDimension(eventData.delta));
            ClampContent();
        }

        /// <summary>
        /// Empty in this stub, so nothing keeps moving after release; the library lets the content
        /// glide on with inertia and springs back any elastic overshoot.
        /// </summary>
        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        protected void ReturnToTempPool(bool fromStart, int count)
        {
            count = Mathf.Min(count, cells.Count);
            int first = fromStart ? 0 : cells.Count - count;
            tempPool.AddRange(cells.GetRange(first, count));
            cells.RemoveRange(first, count);
        }

        protected void ClearTempPool()
        {
            foreach (RectTransform cell in tempPool)
                prefabSource.ReturnObject(cell);
            tempPool.Clear();
        }

        protected float NewItemAtStart()
        {
            RectTransform first = null;
            for (int i = 0; i < contentConstraintCount && (totalCount < 0 || itemTypeStart > 0); i++)
            {
                RectTransform cell = CreateCell(itemTypeStart - 1);
                if (cell == null)
                    break;
                cell.SetAsFirstSibling();
                cells.Insert(0, cell);
                itemTypeStart--;
                first = cell;
            }
            if (first == null)
                return 0;
            float size = GetSize(first);
            if (!reverseDirection)
                content.anchoredPosition += GetVector(size);
            return size;
        }

        protected float NewItemAtEnd()
        {
            RectTransform first = null;
            for (int i = 0; i < contentConstraintCount && (totalCount < 0 || itemTypeEnd < totalCount); i++)
            {
                RectTransform cell = CreateCell(itemTypeEnd);
                if (cell == null)
                    break;
                cell.SetAsLastSibling();
                cells.Add(cell);
                itemTypeEnd++;
                if (first == null)
                    first = cell;
            }
            if (first == null)
                return 0;
            float size = GetSize(first);
            if (reverseDirection)
                content.anchoredPosition -= GetVector(size);
            return size;
        }

        /// <summary>
        /// Removes the first line, only when it lies wholly before the viewport.
        /// </summary>
        protected float DeleteItemAtStart()
        {
            if (cells.Count == 0)
                return 0;
            float size = GetSize(cells[0]);
            if (ContentStart() + m_ContentLeftPadding + size - contentSpacing > 0)
                return 0;
            int count = Mathf.Min(contentConstraintCount, cells.Count);
            for (int i = 0; i < count; i++)
            {
                prefabSource.ReturnObject(cells[0]);
                cells.RemoveAt(0);
                itemTypeStart++;
            }
            if (!reverseDirection)
                content.anchoredPosition -= GetVector(size);
            return size;
        }

        /// <summary>
        /// Removes the last line, only when it lies wholly past the viewport.
        /// </summary>
        protected float DeleteItemAtEnd()
        {
            if (cells.Count == 0)
                return 0;
            int count = (cells.Count - 1) % contentConstraintCount + 1;
            float size = GetSize(cells[cells.Count - count]);
            float lineStart = ContentStart() + ContentLength() - m_ContentRightPadding - (size - contentSpacing);
            if (lineStart < ViewLength())
                return 0;
            for (int i = 0; i < count; i++)
            {
                prefabSource.ReturnObject(cells[cells.Count - 1]);
                cells.RemoveAt(cells.Count - 1);
                itemTypeEnd--;
            }
            if (reverseDirection)
                content.anchoredPosition += GetVector(size);
            return size;
        }

        private RectTransform CreateCell(int index)
        {
            RectTransform cell;
            if (tempPool.Count > 0)
            {
                cell = tempPool[tempPool.Count - 1];
                tempPool.RemoveAt(tempPool.Count - 1);
            }
            else
            {
                if (prefabSource == null || prefabSource.prefab == null)
                    return null;
                GameObject go = prefabSource.GetObject();
                if (go == null)
                    return null;
                cell = (RectTransform)go.transform;
                cell.SetParent(content, false);
            }
            if (dataSource != null)
                dataSource.ProvideData(cell, index);
            return cell;
        }

        private void ReadLayout()
        {
            m_GridLayout = content != null ? content.GetComponent<GridLayoutGroup>() : null;
            contentSpacing = 0;
            contentConstraintCount = 1;
            if (m_GridLayout != null)
            {
                bool horizontal = direction == LoopScrollRectDirection.Horizontal;
                contentSpacing = horizontal ? m_GridLayout.spacing.x : m_GridLayout.spacing.y;
                if (m_GridLayout.constraint != GridLayoutGroup.Constraint.Flexible)
                    contentConstraintCount = Mathf.Max(1, m_GridLayout.constraintCount);
            }
        }

        /// <summary>
        /// Runs UpdateItems until the cells cover the viewport.
        /// </summary>
        private void Refresh()
        {
            if (content == null)
                return;
            for (int pass = 0; pass < MaxUpdatePasses; pass++)
            {
                ClampContent();
                float start = ContentStart();
                Bounds view = MakeBounds(0, ViewLength());
                Bounds bounds = MakeBounds(start, start + ContentLength());
                if (!UpdateItems(view, bounds))
                    break;
            }
            ClampContent();
        }

        /// <summary>
        /// Keeps the first item from leaving the viewport's start and the last one its end.
        /// </summary>
        private void ClampContent()
        {
            if (content == null || totalCount < 0)
                return;
            float start = ContentStart();
            float shift = 0;
            float gap = ViewLength() - (start + ContentLength());
            if (itemTypeEnd >= totalCount && gap > 0)
                shift = gap;
            if (itemTypeStart <= 0 && start + shift > 0)
                shift = -start;
            content.anchoredPosition += GetVector(-shift);
        }

        private float ContentLength()
        {
            float length = m_ContentLeftPadding + m_ContentRightPadding;
            if (cells.Count > 0)
                length -= contentSpacing;
            for (int i = 0; i < cells.Count; i += contentConstraintCount)
                length += GetSize(cells[i]);
            return length;
        }

        private float ContentStart()
        {
            float anchor = -GetDimension(content.anchoredPosition);
            return reverseDirection ? anchor - ContentLength() : anchor;
        }

        private Rect ViewRect()
        {
            RectTransform view = viewport != null ? viewport : (RectTransform)transform;
            return view.rect;
        }

        private float ViewLength()
        {
            Rect rect = ViewRect();
            return direction == LoopScrollRectDirection.Horizontal ? rect.width : rect.height;
        }

        private Bounds MakeBounds(float start, float end)
        {
            Rect rect = ViewRect();
            if (direction == LoopScrollRectDirection.Horizontal)
                return new Bounds(new Vector3((start + end) / 2, -rect.height / 2, 0), new Vector3(end - start, rect.height, 0));
            return new Bounds(new Vector3(rect.width / 2, -(start + end) / 2, 0), new Vector3(rect.width, end - start, 0));
        }
    }
}
