/*
 * Implements the horizontal recycling scroll view and the sources it fills cells from. Dimensions
 * map to the x axis with the sign flipped. On each UpdateItems call, if the content lies wholly
 * outside the view, every cell is returned and the index window and content position jump by whole
 * lines at once. Cells are then trimmed past each edge beyond a threshold and added where the view
 * reaches past the content. Cells get data either by SendMessage with their index or from an array
 * via IScrollCellContent, and prefab cells come from a named pool created on first use.
 */
using UnityEngine;
using System;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Loop Horizontal Scroll Rect", 50)]
	[DisallowMultipleComponent]
    public class LoopHorizontalScrollRect : LoopScrollRect
    {
        /// <summary>
        /// Width of one column step: spacing plus the grid cell width if a GridLayoutGroup is set,
        /// else the item's rect width; e.g. cell 100 and spacing 10 give 110.
        /// </summary>
        protected override float GetSize(RectTransform item)
        {
            float size = contentSpacing;
            if (m_GridLayout != null)
                size += m_GridLayout.cellSize.x;
            else
                size += item.rect.width;
            return size;
        }

        /// <summary>
        /// Measures along x with the sign flipped; GetVector applies the same flip, so
        /// GetVector(GetDimension(v)) gives back v's x.
        /// </summary>
        protected override float GetDimension(Vector2 vector)
        {
            return -vector.x;
        }

        protected override Vector2 GetVector(float value)
        {
            return new Vector2(-value, 0);
        }

        /// <summary>
        /// Set before base.Awake, so that call already runs with the horizontal direction.
        /// </summary>
        protected override void Awake()
        {
            direction = LoopScrollRectDirection.Horizontal;
            base.Awake();

            // Only FixedRowCount grids are supported; any other constraint just logs an error.
            GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
            if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedRowCount)
                Debug.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
        }

        protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            bool fixedPos = false;
            // Content starts past the view's right edge, so all cells are returned and the window
            // jumps to lower indices by whole lines, rather than adding cells one at a time.
            if (viewBounds.max.x < contentBounds.min.x)
            {
                // content is on the left of viewport, we need to adjust
                if (itemTypeEnd > itemTypeStart)
                {
                    var contentSize = contentBounds.size.x;
                    // Average line width; e.g. width 330 over 3 lines with spacing 15 gives (330 -
                    // 30) / 3 = 100.
                    var elementSize = (contentSize - contentSpacing * (CurrentLines - 1)) / CurrentLines;
                    ReturnToTempPool(false, itemTypeEnd - itemTypeStart);

                    itemTypeEnd = itemTypeStart;

                    // Counts the whole lines that fit in the gap; e.g. gap 350, element 100 and
                    // spacing 15 give floor(350 / 115) = 3.
                    int offsetCount = Mathf.FloorToInt((contentBounds.min.x - viewBounds.max.x)/(elementSize + contentSpacing));
                    if(totalCount >= 0)
                    {
                        // With a non-negative totalCount, the jump is capped so the start index
                        // stays at 0 or above; e.g. start 4 with 2 per line and 3 lines wanted
                        // gives floor(4 / 2) = 2.
                        if (itemTypeStart - offsetCount*contentConstraintCount < 0)
                        {
                            offsetCount = Mathf.FloorToInt(itemTypeStart / (float)contentConstraintCount);
                        }
                    } 

                    itemTypeStart -= offsetCount * contentConstraintCount;

                    if(totalCount >= 0)
                    {
                        itemTypeStart = Mathf.Max(itemTypeStart, 0);
                    }
                    
                    itemTypeEnd = itemTypeStart;

                    var offset = offsetCount * (elementSize + contentSpacing);
                    // Content shifts left by the skipped lines, plus the old width under
                    // reverseDirection. The bounds collapse to a point at the old left edge minus
                    // offset, which the add loops then grow from.
                    content.anchoredPosition -= new Vector2(offset + (reverseDirection ? contentSize : 0), 0);
                    contentBounds.center -= new Vector3(offset + contentSize / 2, 0, 0);
                    contentBounds.size = Vector3.zero;
                    fixedPos = true;
                }
            }
            // Mirror case: content ends before the view's left edge, so the window jumps to higher
            // indices.
            if (viewBounds.min.x > contentBounds.max.x)
            {
                // content is on the right of viewport, we need to adjust
                if (itemTypeEnd > itemTypeStart)
                {
                    // tempEnd is the highest start that leaves room for the current cell count,
                    // rounded down to a line; e.g. with 50 items, 6 shown and 3 per line, 44
                    // becomes 42. It stays -1 for a negative totalCount, which disables the cap.
                    int tempEnd = -1;
                    if(totalCount >= 0)
                    {
                        tempEnd = Mathf.Max(0, totalCount - (itemTypeEnd - itemTypeStart));
                        //对齐
                        tempEnd = tempEnd / contentConstraintCount * contentConstraintCount;
                    }
                    
                    var contentSize = contentBounds.size.x;
                    var elementSize = (contentSize - contentSpacing * (CurrentLines - 1)) / CurrentLines;
                    ReturnToTempPool(true, itemTypeEnd - itemTypeStart);

                    itemTypeStart = itemTypeEnd;

                    int offsetCount = Mathf.FloorToInt((viewBounds.min.x - contentBounds.max.x)/(elementSize + contentSpacing));
                    // E.g. start 30, tempEnd 42, 3 per line and 5 lines wanted: 45 > 42, so the
                    // jump becomes floor(12 / 3) = 4 lines.
                    if(tempEnd >= 0 && itemTypeStart + offsetCount*contentConstraintCount > tempEnd)
                    {
                        offsetCount = Mathf.FloorToInt((tempEnd - itemTypeStart) / (float)contentConstraintCount);
                    }  

                    itemTypeStart += offsetCount * contentConstraintCount;

                    if(totalCount >= 0)
                    {
                        itemTypeStart = Mathf.Max(itemTypeStart, 0);
                    }
                    
                    itemTypeEnd = itemTypeStart;

                    var offset = offsetCount * (elementSize + contentSpacing);
                    // The bounds collapse to the old right edge plus offset.
                    content.anchoredPosition += new Vector2(offset + (reverseDirection ? 0 : contentSize), 0);
                    contentBounds.center += new Vector3(offset + contentSize / 2, 0, 0);
                    contentBounds.size = Vector3.zero;
                    fixedPos = true;
                }
            }

            // Trims cells off the right end while content overhangs the view by more than
            // threshold plus padding. contentBounds is not updated inside the loop, so totalSize
            // widens the test, and a size of 0 or less stops it.
            if (viewBounds.max.x < contentBounds.max.x - threshold - m_ContentRightPadding)
            {
                float size = DeleteItemAtEnd();
                float totalSize = size;
                while (size > 0 && viewBounds.max.x < contentBounds.max.x - threshold - m_ContentRightPadding - totalSize)
                {
                    size = DeleteItemAtEnd();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    fixedPos = true;
                }
            }
            // Same trimming at the left end.
            if (viewBounds.min.x > contentBounds.min.x + threshold + m_ContentLeftPadding)
            {
                float size = DeleteItemAtStart();
                float totalSize = size;
                while (size > 0 && viewBounds.min.x > contentBounds.min.x + threshold + m_ContentLeftPadding + totalSize)
                {
                    size = DeleteItemAtStart();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    fixedPos = true;
                }
            }

            // Adds cells at the right end while the view reaches past the content less padding,
            // counting added width the same way; unlike trimming, no threshold applies.
            if (viewBounds.max.x > contentBounds.max.x - m_ContentRightPadding)
            {
                float size = NewItemAtEnd();
                float totalSize = size;
                while (size > 0 && viewBounds.max.x > contentBounds.max.x - m_ContentRightPadding + totalSize)
                {
                    size = NewItemAtEnd();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    fixedPos = true;
                }
            }
            // Same filling at the left end.
            if (viewBounds.min.x < contentBounds.min.x + m_ContentLeftPadding)
            {
                float size = NewItemAtStart();
                float totalSize = size;
                while (size > 0 && viewBounds.min.x < contentBounds.min.x + m_ContentLeftPadding - totalSize)
                {
                    size = NewItemAtStart();
                    totalSize += size;
                }
                if (totalSize > 0)
                {
                    fixedPos = true;
                }
            }

            if (fixedPos)
            {
                ClearTempPool();
            }
            return fixedPos;
        }
    }

    /// <summary>
    /// Base class defines the source of item data for LoopScrollview
    /// </summary>
    public abstract class LoopScrollDataSource
    {
        /// <summary>
        /// Provides the item data for the transform to fill.
        /// </summary>
        public abstract void ProvideData(Transform transform, int idx);
    }

    /// <summary>
    /// Provides the item data by send Message
    /// </summary>
    public class LoopScrollSendIndexSource : LoopScrollDataSource
    {
        private LoopScrollSendIndexSource() { }

        /// <summary>
        /// Provides the item data by send Message ScrollCellIndex(int idx)
        /// </summary>
        public override void ProvideData(Transform transform, int idx)
        {
            // With the default SendMessage option, a cell that has no ScrollCellIndex method logs
            // an error.
            transform.SendMessage("ScrollCellIndex", idx);
        }

        /// <summary>
        /// static instance of LoopScrollSendIndexSource
        /// </summary>
        public readonly static LoopScrollSendIndexSource Instance = new LoopScrollSendIndexSource();
    }

    /// <summary>
    /// Provides the item data by array source
    /// </summary>
    public class LoopScrollArraySource<T> : LoopScrollDataSource
    {
        /// <summary>
        /// constructor of LoopScrollArraySource
        /// </summary>
        public LoopScrollArraySource(T[] objectsToFill)
        {
            // Stores the array reference, so later element changes show up when cells are next
            // filled.
            this.objectsToFill = objectsToFill;
        }

        private T[] objectsToFill;

        /// <summary>
        /// get the script of IScrollCellContent, and call ScrollCellContent(objectsToFill[idx]) of Interface IScrollCellContent.
        /// </summary>
        public override void ProvideData(Transform transform, int idx)
        {
            // Each cell needs an IScrollCellContent<T> component and idx must lie inside the
            // array, or this throws.
            transform.GetComponent<IScrollCellContent<T>>().ScrollCellContent(idx, objectsToFill[idx]);
        }
    }

    /// <summary>
    /// Defines the prefab source of the cell
    /// </summary>
    [Serializable]
    public class LoopScrollPrefabSource
    {
        /// <summary>
        /// prefab.name is the key for every pool call below.
        /// </summary>
        public GameObject prefab;
        private bool inited = false;
        public int poolSize = 5;
        
        /// <summary>
        /// create or get item object
        /// </summary>
        public virtual GameObject GetObject()
        {
            // The pool is created on this source's first request, sized by poolSize; later calls
            // skip InitPool.
            if (!inited)
            {
                SG.ResourceManager.Instance.InitPool(prefab.name, prefab, poolSize, SG.PoolInflationType.DOUBLE);
                inited = true;
            }
            GameObject go = SG.ResourceManager.Instance.GetObjectFromPool(prefab.name, true);
            return go;
        }

        /// <summary>
        /// destroy or return item object
        /// </summary>
        public virtual void ReturnObject(Transform go)
        {
            // DontRequireReceiver lets cells without a ScrollCellReturn method be returned without
            // an error.
            go.SendMessage("ScrollCellReturn", SendMessageOptions.DontRequireReceiver);
            SG.ResourceManager.Instance.ReturnObjectToPool(go.gameObject);
        }

        /// <summary>
        /// destroy the pool
        /// </summary>
        public void Destroy()
        {
            // Skips DestroyPool when no ResourceManager instance exists.
            if (SG.ResourceManager.Instance != null)
                SG.ResourceManager.Instance.DestroyPool(prefab.name);
        }
    }

}
