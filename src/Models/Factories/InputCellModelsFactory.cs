/*
 * Factory that builds a new InputCell for each requested column and row and needs no cleanup,
 * since DestroyGridObject is empty.
 */
using UnityEngine;
using FS.Events;
using MatchThree.Events;
using MatchThree.Models.Input;

namespace MatchThree.Models.Factories
{
    public class InputCellModelsFactory: GridObjectsFactory<InputCell>
    {
        public InputCellModelsFactory()
        {
        }

        public override InputCell CreateGridObject(int column, int row){
            return new InputCell(column, row);
        }

        public override void DestroyGridObject(InputCell obj){

		}
    }
}
