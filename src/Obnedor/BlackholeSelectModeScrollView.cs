/*
 * Fills a UIWrapContent with one cloned BlackholeSelectModeColumn for each event, skipping
 * survival events. Each clone gets the three selection delegates and starts at the template's
 * local position. The grid is then repositioned, and centering is switched off when the container
 * holds two or fewer children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
    public class BlackholeSelectModeScrollView : UIBase
    {
        [SerializeField]
        BlackholeSelectModeColumn baseColumn;
        [SerializeField]
        UIWrapContent WrapContent;

        List<BlackholeSelectModeColumn> list = new List<BlackholeSelectModeColumn>();


        public void Init(Event2List eventList, BlackholeSelectModeColumn.OnSelectionButton onSelectionTry, BlackholeSelectModeColumn.OnSelectionButton onSelectionRanking, BlackholeSelectModeColumn.OnSelectionButton onSelectionDetail)
        {
            // Every clone starts at the template's local position; the final UIGrid.Reposition
            // spreads them out.
            Vector3 lpos = baseColumn.lpos;

            float colSize = baseColumn.GetSize().x;


            foreach (var item in eventList.list)
            {

                // サバイバルモードはリリースしない
                if( item.type == "survival" ) {
                    continue;
                }

                // CreateColumn has already run Init. The delegates are set afterwards, which works
                // because Init does not call them.
                BlackholeSelectModeColumn column = CreateColumn(item);
                column.onSelectionTry = onSelectionTry;
                column.onSelectionRanking = onSelectionRanking;
                column.onSelectionDetail = onSelectionDetail;
                
                list.Add(column);

                column.lpos = lpos;


                

                // Reparenting keeps the clone's world scale, so scale is reset to one, and the
                // clone is activated in case the template is inactive.
                if( WrapContent != null )
                {
                    column.trans.parent = WrapContent.transform;
                    column.scale = Vector3.one;
                    column.gameObject.SetActive(true);
                    WrapContent.SortBasedOnScrollMovement();
                }

            }
            
            
            // Counts every child of the container. For example, with only one infinity and one
            // time_attack column, UICenterOnChild is disabled.
            if (WrapContent.transform.childCount <= 2)
            {
                WrapContent.GetComponent<UICenterOnChild>().enabled = false;
            }
            
            
            WrapContent.GetComponent<UIGrid>().Reposition();
        }

        /// <summary>
        /// Duplicates the template's GameObject and initializes the copy with the given event.
        /// </summary>
        BlackholeSelectModeColumn CreateColumn(Event2Data eventData) {
            var go = GameObjectExtension.DuplicateGameObject<BlackholeSelectModeColumn>(baseColumn.gameObject);
            go.Init(eventData);
            return go;
        }
    }

}
