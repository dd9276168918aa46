/*
 * Turns duration signals into a RankingTree of time shares along a hierarchical string that
 * derived classes supply for each signal. SetSourceReady splits each string by SplitCharacters
 * into a path and adds each signal's duration into a private prefix tree of TreeNode objects. It
 * then converts that tree to a RankingTree, links parents and passes the result to Target.
 * SplitCharacters must be set and non-empty before signals arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations.Details
{
    public abstract class RankedKeywordTreeOperation : DetailProcessingOperation
    {
        public RankedKeywordTreeOperation(Priority priority, CancellationToken cancellationToken)
            : base(priority, cancellationToken)
        {
        }

        public char[] SplitCharacters { get; set; }

        public abstract string GetHierarchicalProperty(DurationSignal signal);

        public void SetSourceReady(ProcessingOperation source, SignalBase[] signals)
        {
            if (!CancellationToken.IsCancellationRequested)
            {
                var durationSignals = signals.Cast<DurationSignal>().ToArray();

                var rootNode = new TreeNode(string.Empty);
                foreach (var durationSignal in durationSignals)
                {
                    var path = GetHierarchicalProperty(durationSignal).Split(SplitCharacters);
                    // Duration in ticks. Every share is relative to the root total, which is the
                    // sum over all signals.
                    var duration = (durationSignal.EndTime - durationSignal.BeginTime).Ticks;

                    PushSignal(rootNode, path, duration);
                }

                // With no signals the root total is 0, so the root's Value is NaN from 0/0.
                var tree = rootNode.ToRankingTree(string.Empty, rootNode.Ticks, SplitCharacters.First());
                tree.FixParents();
                Target(this, tree);
            }
        }

        /// <summary>
        /// Adds the ticks to the root and to each node on the path, creating missing nodes. For
        /// example, "a/b" with 3 ticks and "a/c" with 1 gives root 4, a 4, b 3 and c 1.
        /// </summary>
        private static void PushSignal(TreeNode rootNode, string[] path, long ticks)
        {
            var node = rootNode;
            rootNode.Ticks += ticks;
            foreach (var part in path)
            {
                TreeNode child = null;
                if (!node.Children.TryGetValue(part, out child))
                {
                    child = new TreeNode(part);
                    node.Children.Add(part, child);
                }

                child.Ticks += ticks;

                node = child;
            }
        }

        private class TreeNode
        {
            public TreeNode(string key)
            {
                Key = key;
                Children = new Dictionary<string, TreeNode>();
            }

            public string Key { get; private set; }

            public long Ticks { get; set; }

            public Dictionary<string, TreeNode> Children { get; private set; }

            public RankingTree ToRankingTree(string parentName, long totalTickCount, char splitCharacter)
            {
                // A chain of single children collapses into one node whose caption joins the keys
                // with splitCharacter and whose value comes from the deepest node. A branching
                // node keeps its caption, and its children restart captions from empty and are
                // sorted by descending share. In the example above the result is node "a" with
                // value 1.0 and children b at 0.75 and c at 0.25.
                var nodeName = string.IsNullOrEmpty(parentName) ? string.Empty : parentName + splitCharacter;

                if (Children.Count > 1)
                {
                    return new RankingTree(nodeName + Key, (double)Ticks / totalTickCount, null, splitCharacter)
                    {
                        Children = Children.Select(c => c.Value.ToRankingTree(string.Empty, totalTickCount, splitCharacter)).OrderByDescending(t => t.Value).ToArray(),
                    };
                }
                else if (Children.Count == 1)
                {
                    return Children.First().Value.ToRankingTree(nodeName + Key, totalTickCount, splitCharacter);
                }
                else
                {
                    return new RankingTree(nodeName + Key, (double)Ticks / totalTickCount, new List<RankingTree>(), splitCharacter);
                }
            }
        }
    }
}
