/*
 * Abstract per-cell factory: create an object for a column and row, and destroy it; replacing is
 * optional and does nothing by default.
 */
using UnityEngine;

namespace MatchThree.Models.Factories{
		public abstract class GridObjectsFactory<T>{

			public abstract T CreateGridObject(int column, int row);
            public virtual void ReplaceGridObject(int column, int row){
                
            }
			public abstract void DestroyGridObject(T obj);
        }
}
