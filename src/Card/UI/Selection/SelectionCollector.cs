/*
 * Holds a fixed number of nullable long slots, one per selectable position, and lets other
 * components read, write and watch them. Count sets how many slots there are, and setting it
 * rebuilds the list with every slot empty, so earlier selections are lost. SetValue writes a slot
 * and then raises onSelectionChanged. SetValueWithoutUpdate lets a caller write several slots and
 * then call UpdateSelection once. Readers that want plain longs get -1 for each empty slot.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Belretec.Card.UI.Selection
{
    public class SelectionCollector : MonoBehaviour
    {
        [SerializeField] protected int count = 5;
        
        public int Count
        {
            get { return this.count; }
            set
            {
                this.count = value;
                InitSelectionList();
            }
        }
        /// <summary>
        /// Null until Awake or the Count setter builds it, so indexing before then throws.
        /// </summary>
        List<long?> selectionList = null;
        
        public event Action onSelectionChanged = null;
        
        protected virtual void Awake()
        {
            InitSelectionList();
        }

        void InitSelectionList()
        {
            selectionList = new List<long?>();
            for(int i = 0; i < Count; ++i)
            {
                selectionList.Add(null);
            }
        }
        
        public virtual long? GetNullableValue(int index)
        {
            return this.selectionList[index];
        }

        public virtual long GetValue(int index)
        {
            long? value = GetNullableValue(index);
            // An empty slot reads as -1, so a caller cannot tell it apart from a stored -1.
            return value == null ? -1 : value.Value;
        }
        
        public void SetValue(int index, long? value)
        {
            SetValueWithoutUpdate(index, value);
            UpdateSelection();
        }

        public void SetValueWithoutUpdate(int index, long? value)
        {
            this.selectionList[index] = value;
        }
        
        public List<long?> GetSelectionNullableList()
        {
            // Returns a copy, so editing the result does not change the stored slots.
            return new List<long?>(this.selectionList);
        }

        public List<long> GetSelectionList()
        {
            return this.selectionList.ConvertAll(id => id == null ? -1 : id.Value);
        }
        
        public void UpdateSelection()
        {
            onSelectionChanged.SafeCall();
        }
    }
}
