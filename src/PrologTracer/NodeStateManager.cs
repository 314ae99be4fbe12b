/*
 * Records undo and redo history of node states as two lists, each with the newest entry at index
 * 0. Each list is capped at MAX_SIZE, and the oldest entry is dropped on overflow. Change saves a
 * deep copy of the current state and empties the redo list. Undo and Redo each pop the newest
 * entry from one list and push a copy of the caller's current state onto the other, then return a
 * clone of the popped entry, or null when the list is empty.
 */
using System.Collections.Generic;

namespace ElriBex.PrologTracer
{
    public class NodeStateManager
    {
        /// <summary>
        /// Index 0 holds the most recent snapshot; entries further along are older.
        /// </summary>
        private System.Collections.Generic.List<NodeState> undoNodeStateList;
        private System.Collections.Generic.List<NodeState> redoNodeStateList;

        /// <summary>
        /// Upper bound on entries per list. With 100, the 101st push removes the last (oldest)
        /// entry.
        /// </summary>
        private int MAX_SIZE = 100;

        public NodeStateManager()
        {
            undoNodeStateList = new System.Collections.Generic.List<NodeState>();
            redoNodeStateList = new System.Collections.Generic.List<NodeState>();
        }

        /// <summary>
        /// ノード関係に変更が加えられた際に呼ばれる。
        /// undoノード関係リストに現状のノード関係をプッシュ。
        /// redoノード関係リストをクリア。
        /// </summary>
        public void Change(List<object> terms, List<Clause> andList, List<NodeRelation> nodeRelationList, System.Collections.Hashtable attributeClosedHash)
        {
            // Locks on the list's SyncRoot while the new snapshot is inserted.
            lock (((System.Collections.ICollection)undoNodeStateList).SyncRoot)
            {
                UndoNodeStatePush(terms, andList, nodeRelationList, attributeClosedHash);
            }
            lock (((System.Collections.ICollection)redoNodeStateList).SyncRoot)
            {
                // A new change makes the redone-from states stale, so redo history is discarded.
                RedoNodeStateClear();
            }
        }

        /// <summary>
        /// undoが実行された場合に呼ばれる。
        /// undoノード関係リストからノード関係をポップし、
        /// そのノード関係を返却。
        /// </summary>
        public NodeState Undo(List<object> terms, List<Clause> andList, List<NodeRelation> nodeRelationList, System.Collections.Hashtable attributeClosedHash)
        {
            lock (((System.Collections.ICollection)undoNodeStateList).SyncRoot)
            {
                // On an empty list, null is returned and nothing is pushed to redo, so the caller
                // keeps its current state.
                if (undoNodeStateList.Count > 0)
                {
                    var nodeState = undoNodeStateList[0];
                    undoNodeStateList.RemoveAt(0);
                    // Saves the caller's current state before handing back the older one, so a
                    // later Redo can return to it.
                    RedoNodeStatePush(terms, andList, nodeRelationList, attributeClosedHash);
                    // The popped snapshot has already been removed; a deep copy of it is returned
                    // to the caller.
                    return nodeState.Clone();
                }
            }
            return null;
        }

        /// <summary>
        /// redoが実行された場合に呼ばれる。
        /// redoノード関係リストからノード関係をポップし、
        /// そのノード関係を返却。
        /// </summary>
        public NodeState Redo(List<object> terms, List<Clause> andList, List<NodeRelation> nodeRelationList, System.Collections.Hashtable attributeClosedHash)
        {
            lock (((System.Collections.ICollection)redoNodeStateList).SyncRoot)
            {
                if (redoNodeStateList.Count > 0)
                {
                    var nodeState = redoNodeStateList[0];
                    redoNodeStateList.RemoveAt(0);
                    // Mirrors Undo: the state being left is pushed onto the undo list so it can be
                    // undone again.
                    UndoNodeStatePush(terms, andList, nodeRelationList, attributeClosedHash);
                    return nodeState.Clone();
                }
            }
            return null;
        }

        /// <summary>
        /// undoノード関係リストに現状のノード関係をプッシュする。
        /// </summary>
        public void UndoNodeStatePush(List<object> terms, List<Clause> andList, List<NodeRelation> nodeRelationList, System.Collections.Hashtable attributeClosedHash)
        {
            // Deep-copies the live collections so later edits to them do not change the stored
            // snapshot.
            var nodeState = new NodeState(terms, andList, nodeRelationList, attributeClosedHash, true);
            UndoNodeStatePush(nodeState);
        }
        public void UndoNodeStatePush(NodeState nodeState)
        {
            // New entries go to the front, which keeps index 0 the newest.
            undoNodeStateList.Insert(0, nodeState);
            // Example: with 100 entries, an insert makes 101. Since 100 < 101, the entry at index
            // 100 (the oldest) is removed, bringing the count back to 100.
            if (MAX_SIZE < undoNodeStateList.Count)
            {
                //一番古いのを削除
                undoNodeStateList.RemoveAt(undoNodeStateList.Count - 1);
            }
        }

        /// <summary>
        /// redoノード関係リストに現状のノード関係をプッシュする。
        /// </summary>
        public void RedoNodeStatePush(List<object> terms, List<Clause> andList, List<NodeRelation> nodeRelationList, System.Collections.Hashtable attributeClosedHash)
        {
            var nodeState = new NodeState(terms, andList, nodeRelationList, attributeClosedHash, true);
            RedoNodeStatePush(nodeState);
        }
        /// <summary>
        /// Same front insert and MAX_SIZE trimming as the undo list.
        /// </summary>
        public void RedoNodeStatePush(NodeState nodeState)
        {
            redoNodeStateList.Insert(0, nodeState);
            if (MAX_SIZE < redoNodeStateList.Count)
            {
                //一番古いのを削除
                redoNodeStateList.RemoveAt(redoNodeStateList.Count - 1);
            }
        }

        /// <summary>
        /// undoノード関係リストをクリアする。
        /// </summary>
        public void UndoNodeStateClear()
        {
            // After this, Undo returns null until something is pushed again.
            undoNodeStateList.Clear();
        }

        /// <summary>
        /// redoノード関係リストをクリアする。
        /// </summary>
        public void RedoNodeStateClear()
        {
            // Called by Change, so any new edit drops all pending redo states.
            redoNodeStateList.Clear();
        }
    }
}
