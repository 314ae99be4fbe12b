/*
 * Extends the base chart control for the UML class editor by replacing its node and connector
 * lists with class-specific ones and handling mouse input itself. Each handler first divides the
 * mouse position by drawScale, so hit tests run in unscaled chart coordinates. OnMouseDown records
 * the press point, the pressed node, its resize side and, in connect mode, the connect point the
 * press started on. OnMouseMove resizes or drags with that state and tracks node enter and leave.
 * OnMouseUp chooses between node click, drag-drop, connector click, new connection, attaching to a
 * connector, chart click and area selection, then resets the shared state that paint also reads.
 */
namespace ElriBex.UMLClassEditor.UMLClassEditorChartControl
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	public class ChartControl : ElriBex.ChartControl.ChartControl
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region 独自イベント

		/// <summary>
		/// Raised on release in connect mode when the press began on a connect point and the
		/// release lands on a different connect point.
		/// </summary>
		public event Events.AddConnectorEventHandler AddConnect;

		/// <summary>
		/// Raised on release in connect mode when no new connection is made but the release is over
		/// a class connector and the press began on a node's connect point.
		/// </summary>
		public event Events.AddNodeToConnectorEventHandler AddNodeToConnector;

		#endregion

		#region オーバーライド独自イベント

		/// <summary>
		/// These overrides let this control raise the base events from its own mouse handlers.
		/// </summary>
		public override event ElriBex.ChartControl.Events.NodeClickEventArgsHandler NodeClick;

		public override event ElriBex.ChartControl.Events.NodeEnterEventArgsHandler NodeEnter;

		public override event ElriBex.ChartControl.Events.NodeDragDropEventHandler NodeDragDrop;

		public override event ElriBex.ChartControl.Events.NodeMultiDragDropEventHandler NodeMultiDrag;

		public override event ElriBex.ChartControl.Events.NodeLeaveEventArgsHandler NodeLeave;

		public override event ElriBex.ChartControl.Events.NodeSelectEventHandler NodeSelect;

		public override event ElriBex.ChartControl.Events.ChartClickEventHandler ChartClick;

		public override event ElriBex.ChartControl.Events.ConnectorClickEventHandler ConnectorClick;

		public override event ElriBex.ChartControl.Events.ChartAreaSelectEventHandler AreaSelect;

		public override event ElriBex.ChartControl.Events.NodeResizeEventHandler NodeResize;

		#endregion

		/// <summary>
		/// Holds the node under the cursor at the latest move, or null; OnMouseMove compares it
		/// with enterNode to decide on enter and leave events.
		/// </summary>
		private ElriBex.ChartControl.Nodes.Node moveContainsNode;

		/// <summary>
		/// 接続開始点
		/// </summary>
		private System.Drawing.Point fromConPt = new Point(-1, -1);

		//制御の設定###################################################################
		private bool cancelDraw;

		public bool CancelDraw
		{
			get
			{
				return cancelDraw;
			}

			set
			{
				cancelDraw = value;
			}
		}
		//################################################################################
		
		public ChartControl()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();

			// The class versions of the lists let the handlers cast NodeList to reach
			// containConnectPoint and containConnectPointNode.
			base.NodeList = new ElriBex.UMLClassEditor.ClassNodes.NodeList();
			base.ConnectorList = new ElriBex.UMLClassEditor.ClassConnectors.ConnectorList();
		}

		#region MouseDown
		/// <summary>
		/// At drawScale 2, a press at (200, 100) is hit-tested at (100, 50); the int cast truncates
		/// fractional results.
		/// </summary>
		public override void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs ee)
		{
			//描画スケールによってマウスイベント数値変更
			MouseEventArgs e = new System.Windows.Forms.MouseEventArgs(
				ee.Button,
				ee.Clicks,
				(int)(ee.X / drawScale),
				(int)(ee.Y / drawScale),
				ee.Delta);
			//----------------------

			prevSelected = false;

			// The Ctrl state is sampled at press time and reused on release, where it decides
			// between toggling the node and replacing the selection.
			if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
			{
				ctrlKeyFlg = true; //ctrlキー押下フラグ
			}
			else
			{
				ctrlKeyFlg = false; //ctrlキー押下フラグ
			}

			// The scaled press point is later compared exactly with the release point to tell a
			// click from a drag, so a move of a single unit already counts as a drag.
			mouseDownPt = new System.Drawing.Point(e.X, e.Y);

			//ノードチェック
			if (nodeList.ContainsList(new System.Drawing.Point(e.X, e.Y)) != null)
			{
				mouseDownNode = nodeList.ContainsList(new System.Drawing.Point(e.X, e.Y));
				// The size at press time is kept so each NodeResize event can report it as the old
				// size.
				mouseDownNodeSize = mouseDownNode.Size;
				// A positive side means the press hit a resize edge; OnMouseMove then resizes
				// instead of dragging, and OnMouseUp resets it to 0.
				nodeResizeSide = mouseDownNode.resizeAreaContains(new System.Drawing.Point(e.X, e.Y));  
				if (ctrlKeyFlg)
				{
					prevSelected = mouseDownNode.Selected; //ctrlキー押下時、元の選択状態
				}

				// The selection is left as is when the press falls on a member of an existing
				// multi-selection, so all selected nodes can be dragged together.
				if (!nodeList.checkMultiSelect() || !nodeList.getSelectList().Contains(mouseDownNode))
				{
					//ctrlキー未押下なら、選択クリア
					if (!ctrlKeyFlg)
					{
						nodeList.AllClearSelectNode();
						conList.AllClearSelectConnector();
					}
					//ノードを選択状態にする
					nodeList.selectNode(new System.Drawing.Point(e.X, e.Y));
				}

				//選択ノードのドラッグ開始
				nodeList.BeginDraggingSelectedNode(new System.Drawing.Point(e.X, e.Y));

				if (NodeSelect != null && mouseDownNode != null && mouseDownNode.Selected)
				{
					//ノード選択イベント呼び出し
					NodeSelect.Invoke(this, new ElriBex.ChartControl.Events.NodeSelectEventArgs(mouseDownNode, e));
				}

				//ノードドラッグモード
				if (e.Button == MouseButtons.Left)
				{
					// In connect mode this flag disables the resize and drag branch of
					// OnMouseMove, so a node pressed on stays in place.
					nodeLeftDownFlg = true;
				}
			}
			else
			{
				//コネクト可能点があれば、接続フラグOn
				if (connectMode)
				{
					// containConnectPoint reports no hit as (-1, -1). On a hit, the start point is
					// stored and the method returns, so area selection is not started and paint
					// draws the pending line.
					if (!((ElriBex.UMLClassEditor.ClassNodes.NodeList)this.NodeList).containConnectPoint(mouseDownPt).Equals(new Point(-1, -1)))
					{
						this.fromConPt = ((ElriBex.UMLClassEditor.ClassNodes.NodeList)this.NodeList).containConnectPoint(mouseDownPt);
						return;
					}
				}

				//接続線がドラッグ位置にあるかチェック
				if (conList.ContainsDragList(new System.Drawing.Point(e.X, e.Y)) != 0)
				{
					return;
				}
					
				//領域選択モード
				areaSelectFlg = true;
			}
		}
		#endregion

		#region MouseMove
		public override void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs ee)
		{
			//描画スケールによってマウスイベント数値変更
			MouseEventArgs e = new System.Windows.Forms.MouseEventArgs(
				ee.Button,
				ee.Clicks,
				(int)(ee.X / drawScale),
				(int)(ee.Y / drawScale),
				ee.Delta);
			//----------------------

			//--------------------------
			//マウス座標更新
			currentPt = new System.Drawing.Point(e.X, e.Y);

			//マウス座標にノード存在チェック
			moveContainsNode = nodeList.ContainsList(currentPt);
			
			//マウス左ドラッグ時のみ
			//コネクト処理中はドラッグ対象にしない
			if (!connectMode || !nodeLeftDownFlg)
			{
				if (e.Button == MouseButtons.Left)
				{
					//リサイズ部分ドラッグの場合
					if (nodeResizeSide > 0)
					{
						// The resize uses the edge chosen at press time. NodeResize compares the
						// press-time size with the current size, so handlers see the total change
						// since the press rather than the change per move.
						mouseDownNode.resize(nodeResizeSide, currentPt);
						//リサイズイベント呼び出し
						if(NodeResize != null)
						{
							NodeResize(this, new ElriBex.ChartControl.Events.NodeResizeEventArgs(mouseDownNode, mouseDownNodeSize, mouseDownNode.Size));
						}
						mouseDownNode.Invalidate();
					}
					//ノードのドラッグ部分ドラッグの場合
					else
					{
						nodeList.DraggingList(new System.Drawing.Point(e.X, e.Y));
					}
				}
			}

			//マウス座標にノードがあったら
			if (moveContainsNode != null)
			{
				//まだ入ったノードがnullの場合
				if (enterNode == null)
				{
					//エンターイベント発生
					if (NodeEnter != null)
					{
						NodeEnter(this, new ElriBex.ChartControl.Events.NodeEnterEventArgs(moveContainsNode, e));
					}
					//エンターノードを保存するため
					enterNode = moveContainsNode;
				}
				else
				{
					//リーブイベント発生
					if (NodeLeave != null)
					{
						NodeLeave(this, new ElriBex.ChartControl.Events.NodeLeaveEventArgs(e, enterNode));
					}
					if (NodeEnter != null)
					{
						NodeEnter(this, new ElriBex.ChartControl.Events.NodeEnterEventArgs(moveContainsNode, e));
					}
					//エンターノードを保存するため
					enterNode = moveContainsNode;
				}

				//カーソルをノードサイズ変更に変更
				moveContainsNode.changeResizeCursor(currentPt);
			}
			else
			{
				//入ったノードがnull出ない場合
				if (enterNode != null && NodeLeave != null)
				{
					//リーブイベント発生
					NodeLeave(this, new ElriBex.ChartControl.Events.NodeLeaveEventArgs(e, enterNode));
				}
				//ノードなし
				enterNode = null;
			}
			//--------------------------

			//再描画
			base.Update();
		}
		#endregion

		#region MouseUp
		public override void OnMouseUp(object sender, System.Windows.Forms.MouseEventArgs ee)
		{
			//描画スケールによってマウスイベント数値変更
			MouseEventArgs e = new System.Windows.Forms.MouseEventArgs(
				ee.Button,
				ee.Clicks,
				(int)(ee.X / drawScale),
				(int)(ee.Y / drawScale),
				ee.Delta);
			//----------------------

			//ドラッグ中のノード、コネクトラインが有れば
			if (nodeList.EndDragList() != 0)
			{
				//--------------
				//ドラッグ先ノード
				ElriBex.ChartControl.Nodes.Node dropTargetNode = nodeList.ContainsList(new System.Drawing.Point(e.X, e.Y), mouseDownNode);

				//マウスダウンと同じ場所でマウスアップしたら
				if ((mouseDownPt.X == e.X) && (mouseDownPt.Y == e.Y))
				{
					// A Ctrl-click toggles the node only if mouse down left its state unchanged.
					// For example, an unselected node pressed with Ctrl becomes selected in
					// OnMouseDown, so Selected differs from prevSelected and it stays selected. A
					// node that was already selected keeps true on both sides and is therefore
					// deselected.
					if (ctrlKeyFlg) //ctrlキー押下時
					{
						//操作前後で選択状態が変わっていない場合は、選択状態を反転させる
						if (mouseDownNode.Selected == prevSelected)
						{
							//ctrlキー押下時
							if (mouseDownNode.Selected)
							{
								mouseDownNode.Selected = false;
							}
							else
							{
								mouseDownNode.Selected = true;
							}
							mouseDownNode.Invalidate();
						}
					}
					else
					{
						// A plain click narrows the selection to the clicked node, even when mouse
						// down kept a multi-selection for dragging.
						nodeList.AllClearSelectNode();
						conList.AllClearSelectConnector();
						nodeList.selectNode(new System.Drawing.Point(e.X, e.Y));
					}

					//クリックイベント呼び出し
					if (mouseDownNode != null && NodeClick != null)
					{
						NodeClick.Invoke(this, new ElriBex.ChartControl.Events.NodeClickEventArgs(mouseDownNode, e));
					}
				}
				else
				{
					//--------------
					//ドラッグしたノード
					ElriBex.ChartControl.Nodes.Node draggedNode = nodeList.ContainsList(currentPt, dropTargetNode);
					//--------------

					//マルチドラッグできるのでマルチドラッグで
					System.Collections.ArrayList list = this.NodeList.getSelectList();
					// With two or more selected nodes, only the multi-drag event is raised.
					// Otherwise NodeDragDrop needs a node found at the last move position.
					if (list.Count >= 2 && NodeMultiDrag != null)
					{
						NodeMultiDrag.Invoke(
							this,
							new ElriBex.ChartControl.Events.NodeMultiDragDropEventArgs(draggedNode, dropTargetNode, list, e));
					}
					else if (draggedNode != null && NodeDragDrop != null)
					{
						//ドラッグドロップイベント呼び出し
						NodeDragDrop.Invoke(
							this,
							new ElriBex.ChartControl.Events.NodeDragDropEventArgs(draggedNode, dropTargetNode, e));
					}
				}
			}
			else
			{
				//ドラッグ中の接続線
				if (conList.EndDragList() != 0)
				{
					//離された場所にコネクト線があったら
					ElriBex.ChartControl.Connectors.Connector clickedConnector = conList.ContainsList(new Point(e.X, e.Y));

					//マウスダウンと同じ場所でマウスアップしたら
					if ((mouseDownPt.X == e.X) && (mouseDownPt.Y == e.Y))
					{
						  
						//コネクトクリアして
						this.ConnectorList.AllClearSelectConnector();

						if (clickedConnector != null)
						{
							//選択状態にして
							if (!clickedConnector.Selected)
							{
								clickedConnector.Selected = true;
							}
							else
							{
								clickedConnector.Selected = false;
							}

							//クリックイベント呼び出し
							if (ConnectorClick != null)
							{
								ConnectorClick.Invoke(this, new ElriBex.ChartControl.Events.ConnectorClickEventArgs(clickedConnector, e));
							}
						}
					}
				}
				else if (connectMode)
				{
					// toConPt is the connect point under the release. node belongs to the press
					// position and connect_to_node to the release position.
					Point toConPt = ((ElriBex.UMLClassEditor.ClassNodes.NodeList)this.NodeList).containConnectPoint(new Point(e.X, e.Y));
					ElriBex.ChartControl.Nodes.Node node = ((ElriBex.UMLClassEditor.ClassNodes.NodeList)this.NodeList).containConnectPointNode(mouseDownPt);
					ElriBex.ChartControl.Nodes.Node connect_to_node = ((ElriBex.UMLClassEditor.ClassNodes.NodeList)this.NodeList).containConnectPointNode(new Point(e.X, e.Y));
					// A connection needs a real end point that differs from the start point, plus
					// a start node; connect_to_node is passed on without a null check.
					if (!toConPt.Equals(new Point(-1, -1))
						&& !(this.fromConPt.Equals(toConPt))
						&& node != null
						&& this.AddConnect != null)
					{
						//コネクトイベント呼び出し
						this.AddConnect(this, new Events.AddConnectorEventArgs(node, connect_to_node
							, this.fromConPt, toConPt));
					}
					else
					{
						// If no connection was made, a release over a class connector passes the
						// start node and its connect point on for attaching to that connector.
						ElriBex.ChartControl.Connectors.Connector con = conList.ContainsList(new Point(e.X, e.Y));
						if (con != null && node != null && con is ElriBex.UMLClassEditor.ClassConnectors.ClassConnector && AddNodeToConnector != null)
						{
							AddNodeToConnector(this, new Events.AddNodeToConnectorEventArgs(((ElriBex.UMLClassEditor.ClassNodes.NodeList)this.NodeList).containConnectPointNode(mouseDownPt),fromConPt, (ElriBex.UMLClassEditor.ClassConnectors.ClassConnector) con));
						}
						else if ((mouseDownPt.X == e.X) && (mouseDownPt.Y == e.Y))
						{
							// A click in place clears the area flag before ChartClick, so
							// AreaSelect below is not raised for it.
							this.areaSelectFlg = false;
							//クリックイベント呼び出し
							if (ChartClick != null)
							{
								ChartClick.Invoke(this, new ElriBex.ChartControl.Events.ChartClickEventArgs(e));
							}

						}
					}
				}
				else if ((mouseDownPt.X == e.X) && (mouseDownPt.Y == e.Y))
				{
					this.areaSelectFlg = false;
					//クリックイベント呼び出し
					if (ChartClick != null)
					{
						ChartClick.Invoke(this, new ElriBex.ChartControl.Events.ChartClickEventArgs(e));
					}
				}
			}

			// Area selection is reported only for left-button releases that did not turn into a
			// chart click; selectArea comes from the base control.
			if ((areaSelectFlg == true) && (AreaSelect != null) && (e.Button == MouseButtons.Left))
			{
				//領域選択
				AreaSelect.Invoke(this, new ElriBex.ChartControl.Events.ChartAreaSelectEventArgs(this.selectArea));
			}

			//初期化
			nodeLeftDownFlg = false;
			// Resetting after every release keeps a stale flag or resize side from affecting the
			// next press. Putting fromConPt back to (-1, -1) also stops paint from drawing the
			// pending connection line.
			areaSelectFlg = false;
			fromConPt = new Point(-1, -1);
			nodeResizeSide = 0;

			//再描画
			base.Update();
		}
		#endregion

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal, while the base class is
			// disposed in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Paint
		public override void paint() 
		{
			// Connectors are drawn before nodes so nodes cover their ends; the pending connection
			// line and the selection rectangle go on top.
			if (graphicsManager.IsDraw())
			{
				// Windows color だと白です
				graphicsManager.g.FillRectangle(SystemBrushes.Window, 0, 0, this.Width, this.Height);

				//接続線から描く
				conList.DrawList(graphicsManager.g);

				//ノード描く
				nodeList.DrawList(graphicsManager.g);

				// The pending line is drawn only while a connect drag has a start point, that is,
				// between a press on a connect point and the reset on release.
				if (!fromConPt.Equals(new Point(-1, -1)) && connectMode)
				{
					drawConnector();
				}

				if (areaSelectFlg)
				{
					drawAreaRect();
				}
			}
		}
		#endregion

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.ConnectMode = true;
			this.Name = "UMLClassEditorChartControl";
		}
		#endregion
	}
}
