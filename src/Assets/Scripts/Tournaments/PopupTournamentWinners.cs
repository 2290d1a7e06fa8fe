/*
 * Builds a tabbed view of a tournament's results, with one tab per round plus a final winners tab,
 * laid out across the header bar and paired with content pages in a ScrollSnap. Init stores the
 * tournament, has InitTabButtons instantiate the tab and content prefabs, then clamps the
 * requested round and reloads the snap widget at that screen. When the snap widget reports a tab
 * change, OnTabsChanged slides the arrow under the new tab and recolors the tabs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using TaldaRio.Extensions;
using TaldaRio.UI.Behaviours;

namespace TaldaRio.Tournaments {
    /// <summary>
    /// Popup to show the results of each tournament round in tabs
    /// </summary>
    public class PopupTournamentWinners : Popup {

        // widgets to copy on scrollsnap system
        public GameObject WidgetTournamentRoundTab;
        public GameObject WidgetTournamentRoundContent;

        private Tournament tournament;
        private int actualRound;

        //widget
        private ScrollSnap snapWidget;
        private GameObject mainContent;
        private tk2dSprite tabsArrow;

        private List<Button> tabButtons;

        public PopupTournamentWinners() {

        }

        protected override void OnAwake() {
            base.OnAwake();

            GetChildButton("ButtonClose").OnTouched = delegate(Button _) {
                Close();
            };

            snapWidget = GetChildWidget<ScrollSnap>("Body");
            mainContent = GetChildGameObject("MainContent");
            tabsArrow = GetChildSprite("Arrow");
        }

        public void Init(Tournament tournament, int actualRound) {
            this.tournament = tournament;

            InitTabButtons();

            // Clamping reads tabButtons, so InitTabButtons has to run first. A negative round,
            // such as the -1 passed while no round is known, becomes 0, and larger values are
            // capped at the tab count.
            this.actualRound = (actualRound >= 0 ?
                (actualRound <= tabButtons.Count ? actualRound : tabButtons.Count) :
                0);
            snapWidget.StartingScreen = this.actualRound;
            snapWidget.Reload();
        }

        private void InitTabButtons() {
            // Removing the handler before adding it keeps a second Init from subscribing it twice.
            snapWidget.OnTabChanged -= OnTabsChanged;
            snapWidget.OnTabChanged += OnTabsChanged;
            tabButtons = new List<Button>();
            snapWidget.Tabs = new List<GameObject>();

            GameObject bgHeader = GetChildGameObject("BgHeader");
            float barWidth = bgHeader.GetBounds().size.x;
            // The header width is split evenly across Rounds.Count + 1 tabs: with a 600-wide bar
            // and 3 rounds, each tab is 150 wide and the centers fall at -225, -75, 75 and 225.
            float tabBtnWidth = barWidth / (tournament.Rounds.Count + 1);
            Vector2 tabBtnPos = new Vector2(-barWidth / 2 + tabBtnWidth / 2, 0f);
            Vector2 tabBtnDim = new Vector2(0, 0);
            float scale = 1f;
            Vector3 firstContentVirtualPos = GetChildGameObject(@"VirtualPositionRoundContent1").transform.position;
            float contentOffset = GetChildGameObject(@"VirtualPositionRoundContent2").transform.position.x - firstContentVirtualPos.x;
            for (int roundIndex = 0; roundIndex < tournament.Rounds.Count + 1; roundIndex++) {
                // Each iteration gets its own copy of the index, so each touch handler moves to
                // its own tab instead of sharing the loop variable.
                int screen = roundIndex;

                // Instantiate tab button
                GameObject tabBtn = InstantiateObject(WidgetTournamentRoundTab, bgHeader.transform);
                tk2dSlicedSprite btnSprite = tabBtn.GetComponent<tk2dSlicedSprite>();
                // Size and label scale are computed once from the first instance and reused for
                // every later tab, since all of them come from the same prefab.
                if (roundIndex == 0) {
                    tabBtnDim = btnSprite.dimensions;
                    scale = tabBtnWidth / tabBtn.GetBounds().size.x;
                    tabBtnDim.x *= scale;
                }
                btnSprite.dimensions = tabBtnDim;

                tabBtn.transform.localPosition = tabBtnPos;

                Transform lbl = tabBtn.transform.FindChild("Label");
                lbl.GetComponent<tk2dTextMesh>().text = (roundIndex == tournament.Rounds.Count ?
                    Locales.Instance.Get("PopupTournamentWinners.Winners") :
                    Locales.Instance.Get("PopupTournamentWinners.Round", roundIndex + 1));
                lbl.localScale = new Vector2(scale, scale);

                tabButtons.Add(tabBtn.GetComponent<Button>());
                tabButtons[roundIndex].OnTouched = delegate(Button _) {
                    snapWidget.MoveTo(screen, true);
                };

                snapWidget.Tabs.Add(tabBtn);

                // Instantiate tab content
                GameObject content = InstantiateObject(WidgetTournamentRoundContent, mainContent.transform);
                // The winners tab has no round of its own, so it reuses the last round's Id and
                // passes true as the final flag.
                content.GetComponent<WidgetTournamentRoundContent>().Init(
                    tournament.Rounds[Mathf.Min(roundIndex, tournament.Rounds.Count - 1)].Id, 
                    defaultZ,
                    roundIndex == tournament.Rounds.Count);
                content.transform.position = firstContentVirtualPos;

                // update dimension
                tabBtnPos.x += tabBtnWidth;
                // Content pages are spaced by the distance between the two virtual position
                // markers.
                firstContentVirtualPos.x += contentOffset;
            }
        }

        private void OnTabsChanged(GameObject newTab, List<GameObject> tabs) {
            Node arrowNode = tabsArrow.GetOrAddComponent<Node>();
            // Stopping running actions first keeps quick tab changes from stacking several moves
            // on the arrow.
            arrowNode.StopAllActions();

            // Only x follows the new tab, while y stays at the arrow's current height; the move
            // takes 0.8 with an elastic ease.
            NodeActionMoveTo arrowMove = new NodeActionMoveTo(0.8f, new Vector2(newTab.transform.localPosition.x, tabsArrow.transform.localPosition.y));
            arrowMove.Interpolator = new Interpolator.ElasticOut(0.7f);
            arrowNode.RunAction(arrowMove);

            for (int tabIndex = 0; tabIndex < tabs.Count; tabIndex++) {
                tk2dBaseSprite s = tabs[tabIndex].GetComponent<tk2dBaseSprite>();
                tk2dTextMesh l = s.transform.FindChild("Label").GetComponent<tk2dTextMesh>();
                // The selected tab gets one sprite and label color pair and every other tab gets
                // the other, so the whole row is repainted on each change.
                if (tabs[tabIndex].Equals(newTab)) {
                    s.color = new Color32(27, 48, 115, 255);
                    l.color = new Color32(255, 172, 0, 255);
                }
                else {
                    s.color = new Color32(36, 64, 145, 255);
                    l.color = new Color32(74, 100, 158, 255);
                }
            }
        }
    }
}
