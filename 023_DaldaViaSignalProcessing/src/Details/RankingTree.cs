/*
 * Detail node of a captioned, valued tree in which children get a back-reference to their parent
 * once FixParents has run, after which Key joins captions from the root down.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DaldaVia.SignalProcessing.Details
{
    public class RankingTree : Detail
    {
        public RankingTree(string caption, double value, IEnumerable<RankingTree> children, char splitCharacter)
        {
            Caption = caption;
            Value = value;
            Children = children;
            SplitCharacter = splitCharacter;
        }

        /// <summary>
        /// Recursive. A root, or a child of a root with an empty caption, uses only its caption;
        /// for example, with '/' a node "b" under "a" under an empty root gets "a/b".
        /// </summary>
        public string Key
        {
            get
            {
                if (Parent == null || string.IsNullOrEmpty(Parent.Caption))
                {
                    return Caption;
                }
                else
                {
                    var builder = new StringBuilder(Parent.Key);
                    builder.Append(SplitCharacter);
                    builder.Append(Caption);
                    return builder.ToString();
                }
            }
        }

        public string Caption { get; private set; }

        public double Value { get; private set; }

        public IEnumerable<RankingTree> Children { get; set; }

        private char SplitCharacter { get; set; }

        private RankingTree Parent { get; set; }

        /// <summary>
        /// Children must be non-null at every level, because foreach over null throws.
        /// </summary>
        public void FixParents()
        {
            foreach (var child in Children)
            {
                child.Parent = this;
                child.FixParents();
            }
        }
    }
}
