/*
 * Represents one member access in a query, such as Alias.Relation.Member. Child 0 holds the source
 * alias, the last child holds the member name, and any children in between form the relation
 * reference path. Validate binds the node to the nearest source context. It replaces "Current"
 * with the context alias and registers relation paths as joins. It then decides whether the member
 * is a relation, an id or a property. For calculated properties it compiles the formula, copies it
 * with "Current" rewritten, and validates that copy. SourceEntity stays null until Validate runs,
 * and MemberPrefix and GetClrType read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using DaldaVia.Common;
namespace DaldaVia.Data.QueryLanguage {
    [Serializable]
    internal class AstMemberAccess : DaldaViaCommonTree, IAstMemberAccessNode {
        #region Data Fields

        /// <summary>
        /// Token type for every identifier node this class creates: the "Current" replacement, the
        /// appended Uuid member and the copied path segments.
        /// </summary>
        private const int IdentifierTokenType = QueryLanguageParser.IDENTIFIER;

        /// <summary>
        /// Stays null until Validate resolves the name. Until then, Member falls back to the text
        /// of the last child.
        /// </summary>
        private String member;
        /// <summary>
        /// Cache for the middle children's texts. Validate overwrites it with the rewritten path,
        /// and RelationReferencePath then returns that cached value.
        /// </summary>
        private String[] relationReferencePath;
        /// <summary>
        /// Set in Validate to the source context of the nearest ISourceContextProvider ancestor.
        /// </summary>
        private AstSourceContext parentSourceContext;
        #endregion Data Fields

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="AstMemberAccess"/> class.
        /// </summary>
        public AstMemberAccess() : base() {
            this.MemberIsRelation = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AstMemberAccess"/> class.
        /// </summary>
        /// <param name="token"></param>
        public AstMemberAccess(IToken token) : base(token) {
            this.MemberIsRelation = false;
        }

        #endregion Ctor

        /// <summary>
        /// Becomes true only in Validate, when the resolved member names a relation of
        /// SourceEntity.
        /// </summary>
        public bool MemberIsRelation {
            get;
            private set;
        }

        /// <summary>
        /// Validate sets this to the target of the path's last relation, or to the context's source
        /// entity when there is no path.
        /// </summary>
        public ModelEntityBase SourceEntity {
            get;
            set;
        }

        /// <summary>
        /// With a path, the alias of the join target. Otherwise, the alias the enclosing source
        /// context uses in the query.
        /// </summary>
        public String AliasOfSource {
            get {
                if (this.HasRelationReferencePath) {
                    return this.RelationReference.AliasOfTarget;
                } else {
                    return FindAncestor<ISourceContextProvider>(this).SourceContext.AliasForQuery;
                }
            }
        }

        /// <summary>
        /// Join found for the path. Validate can replace it with the join of a transient relation
        /// of the from clause.
        /// </summary>
        public JoinDescription RelationReference {
            get;
            set;
        }

        #region Properties

        /// <summary>
        /// Gets the name of the entity or variable through which the member is accessed.
        /// Returns string.Empty when no access is performed.
        /// </summary>
        public String Source {
            get {
                // Needs at least two children. For example, Customer.FirstName has two children
                // and yields "Customer". A lone child yields an empty string.
                if (this.Children.Count > 1) {
                    return (this.Children[0] as CommonTree).Text;
                } else {
                    return String.Empty;
                }
            }
        }

        public String[] RelationReferencePath {
            get {
                if (this.HasRelationReferencePath) {
                    if (this.relationReferencePath == null) {
                        // For A.R1.R2.M there are four children, so the array has length two and
                        // holds R1 and R2 from children 1 and 2.
                        this.relationReferencePath = new String[this.Children.Count - 2];
                        for (int i = 1; i <= this.Children.Count - 2; i++) {
                            this.relationReferencePath[i - 1] = (this.Children[i] as CommonTree).Text;
                        }
                    }
                    return this.relationReferencePath;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this member has a relation reference path.
        /// </summary>
        public bool HasRelationReferencePath {
            get {
                // Three or more children means at least one segment lies between the source and
                // the member.
                return this.Children.Count > 2;
            }
        }

        /// <summary>
        /// Gets the name of the member.
        /// </summary>
        /// <example>
        /// In case of Customer.FirstName, this property would
        /// return "FirstName"
        /// </example>
        public String Member {
            get {
                // After Validate, the field holds the resolved name, which can differ from the
                // child text, for example by an ownership prefix or the model's spelling of the
                // property.
                if (this.member == null) {
                    if (this.Children.Count > 1) {
                        return (this.Children[this.Children.Count - 1] as CommonTree).Text;
                    } else {
                        return String.Empty;
                    }
                } else {
                    return this.member;
                }
            }
        }

        #endregion Properties

        /// <summary>
        /// Gets a value indicating whether this member represents a relation.
        /// </summary>
        public bool IsRelation {
            get {
                return this.MemberIsRelation;
            }
        }

        public bool IsEnvironmentAccess {
            get {
                return this.Parent is AstEnvironmentAccess;
            }
        }

        public String MemberPrefix {
            get {
                // Picks the prefix by the member's kind. An id member uses the entity's own
                // prefix. A relation uses the first relation, across all entities in the model,
                // that targets SourceEntity and has the member's name. Anything else uses the
                // named property's prefix.
                if (this.SourceEntity != null) {
                    String member = this.Member;
                    if (member.EqualsNamePlusUuid(SourceEntity.Name) || member.EqualsNamePlusUuid(SourceEntity.NonPrefixedName)) {
                        return SourceEntity.OwnershipPrefix;
                    } else if (this.MemberIsRelation) {
                        return Model.GetModel(this.SourceEntity).Entities
                            .SelectMany( e => e.AllRelations )
                            .Where( x => x.Target.Name == this.SourceEntity.Name && x.Name == member )
                            .FirstOrDefault().OwnershipPrefix;
                    } else {
                        return this.SourceEntity.Properties[member].OwnershipPrefix;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Set when the member resolves to a calculated property. The tree holds the rewritten
        /// formula, which is validated with this node as its Parent.
        /// </summary>
        public bool CalculatedProperty { get; private set; }
        public DaldaViaCommonTree CalculatedPropertyTree { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this member access is a back reference access.
        /// RepresentsBackreference is initialized after binding the query, i.e. it is set in Validate.
        /// </summary>
        /// <value>
        ///   <c>true</c> if ...; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// Implemented as a controlled violation of the interface segregation principle to avoid having to step all the way into the bowels of the 
        /// query language.
        /// </remarks>
        public bool RepresentsBackreference { get; private set; }
        /// <summary>
        /// Copied from a text property only when the entity belongs to a model.
        /// </summary>
        public bool IsLocalized { get; private set; }

        /// <summary>
        /// Gets the CLR-type of the results returned when a query is ran.
        /// </summary>
        public override Type GetClrType() {
            String member = this.Member;

            // Relations and "Me" map to EntityObject and id members map to Guid. Any other member
            // takes the property's DataType, so SourceEntity must already be set by Validate.
            if (this.MemberIsRelation || member == "Me") {
                return typeof(EntityObject);
            }

            if (member.EqualsNamePlusUuid(this.SourceEntity.Name) || member.EqualsNamePlusUuid(this.SourceEntity.NonPrefixedName)) {
                return typeof(Guid);
            }

            return this.SourceEntity.Properties[member].DataType;
        }
        // For calculated properties: rewrite AST, replacing all "Current" by the values of the calling context
        internal DaldaViaCommonTree RewriteCalculatedProperty(DaldaViaCommonTree ast, string alias) {
            // Copies the formula tree and turns each "Current" identifier into the given alias, so
            // the formula refers to the caller's source.
            QueryLanguageTreeAdaptor treeAdaptor = new QueryLanguageTreeAdaptor();
            return this.DuplicateTree(treeAdaptor, ast, alias);
        }

        /// <summary>
        /// Determines whether this AST node is evaluatable.
        /// </summary>
        protected internal override bool IsEvaluatable() {
            return false;
        }

        /// <summary>
        /// Validates the type of the member access.
        /// </summary>
        /// <param name="modelElement"></param>
        protected override void Validate(ModelElement modelElement) {
            base.Validate(modelElement);

            // The nearest ancestor that provides a source context decides which alias is valid and
            // which entity the member is looked up on.
            AstSourceContext sourceContext = this.FindAncestor<ISourceContextProvider>(this).SourceContext;
            this.parentSourceContext = sourceContext;

            // Environment accesses are not tied to a query alias, so they skip the alias rewrite
            // and the check.
            if (!(this.Parent is AstEnvironmentAccess)) {
                if (this.Source == "Current") {
                    // Replaces child 0 with an identifier carrying the context alias. Source then
                    // equals the alias and the check below passes.
                    BaseTreeAdaptor adaptor = new QueryLanguageTreeAdaptor();
                    var idNode = adaptor.Create(IdentifierTokenType, sourceContext.Alias) as DaldaViaCommonTree;
                    adaptor.ReplaceChildren(this, 0, 0, idNode);
                }

                if (this.Source != sourceContext.Alias) {
                    throw new SemanticException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Unknown alias '{0}'", this.Source));
                }
            }

            String memberString = null;

            // Determine member (string) & determine whether the member is a relation (when member is empty)
            if (this.Children.Count > 1) {
                memberString = (this.Children[this.Children.Count - 1] as CommonTree).Text;
            } else {
                memberString = String.Empty;
            }

            LogicalRelation lr = null;
            // A lone logical relation compared by a relational operator gets "<Target>Uuid"
            // appended as the new last child. Current.Customer, for example, becomes
            // Current.Customer.CustomerUuid. It then has three children, so the block below treats
            // Customer as a path and compares the key.
            if (this.HasRelationReferencePath == false) {
                if (this.Parent is AstRelationalOperator && sourceContext.SourceEntity.LogicalRelations.TryGetValue(memberString, out lr)) {
                    BaseTreeAdaptor adaptor = new QueryLanguageTreeAdaptor();
                    DaldaViaCommonTree idNode2 = (adaptor.Create(IdentifierTokenType, lr.Target.Name + "Uuid")) as DaldaViaCommonTree;
                    adaptor.AddChild(this, idNode2);

                    memberString = (this.Children[this.Children.Count - 1] as CommonTree).Text;
                }
            }
            if (this.HasRelationReferencePath) {
                // Builds the path the same way the RelationReferencePath getter does, from
                // children 1 through Count-2.
                if (this.relationReferencePath == null) {
                    this.relationReferencePath = new String[this.Children.Count - 2];
                    for (int i = 1; i < this.Children.Count - 1; i++) {
                        this.relationReferencePath[i - 1] = (this.Children[i] as CommonTree).Text;
                    }
                }

                // The rewritten path is registered with the source context before it is looked up,
                // so FindRelationReference can find its join.
                this.relationReferencePath = JoinDescription.RewriteRelationReferencePath(sourceContext.SourceEntity, this.relationReferencePath);
                sourceContext.AddIncludedRelation(this.RelationReferencePath);
                this.RelationReference = sourceContext.FindRelationReference(this.RelationReferencePath);
                this.SourceEntity = this.RelationReference.ReferencedRelation.Target;
            } else {
                this.SourceEntity = sourceContext.SourceEntity;
            }

            // Default member name. The branches below may replace it with a canonical relation
            // name, a prefixed id or the model's property name.
            this.member = memberString;

            // When the member is itself a relation, the node is marked as a relation and its name
            // is taken from the model.
            if (this.SourceEntity.AllRelations.Contains(memberString)) {
                String relationName = this.SourceEntity.AllRelations[memberString].Name;
                this.member = relationName;
                this.MemberIsRelation = true;

                String[] relRefPath;
                // Inside a member declarator, whether directly or one level up, the relation is
                // appended to the path and joined. A.R1.Orders, for example, joins [R1, Orders],
                // and SourceEntity becomes the target of Orders.
                var memberDeclarator = this.Parent as AstMemberDeclarator ?? this.Parent.Parent as AstMemberDeclarator;
                if (memberDeclarator != null) {
                    if (this.HasRelationReferencePath) {
                        relRefPath = new string[this.RelationReferencePath.Length + 1];
                        this.RelationReferencePath.CopyTo(relRefPath, 0);
                        relRefPath[this.RelationReferencePath.Length] = relationName;
                    } else {
                        relRefPath = new[] { relationName };
                    }

                    AddRelationAndSetSourceEntity(sourceContext, relRefPath);
                }

                AstFrom from = sourceContext.SourceContext as AstFrom;
                JoinDescription jd = null;
                // A member found among the from clause's transient relations is marked as a back
                // reference, and the transient relation's join is used when it is present.
                if (from != null && from.TransientRelations.TryGetValue(this.Member, out jd)) {
                    RepresentsBackreference = true;
                    if (jd != null){
                        RelationReference = jd;
                    }
                }
            } else {

                //handle Entity.ID|Uuid, where ID|Uuid is exact the name of the Entity
                if (memberString.EqualsNamePlusUuid(this.SourceEntity.Name) || memberString.EqualsNamePlusUuid(this.SourceEntity.NonPrefixedName)) {
                    var memberWithoutSuffix = memberString.Length > 2 ? memberString.Substring(0, 3) : memberString;
                    //check whether we already have  an ownershipselect
                    if (Prefixes.DatabasePrefixes.Contains(memberWithoutSuffix)){
                        this.member = memberString;
                    } else{
                        this.member = this.SourceEntity.OwnershipPrefix + '_' + memberString;
                    }
                }

                if (this.SourceEntity.Properties.Contains(memberString)) {
                    var modelProp = SourceEntity.Properties[memberString];
                    this.member = modelProp.Name;

                    var calculatedProperty = modelProp as CalculatedProperty;
                    // The stack holds the calculated properties being expanded along the current
                    // chain. Meeting one again means the formulas refer to each other in a cycle.
                    if (this.VisitedCalculatedProperties.Contains(calculatedProperty)) {
                        throw new SemanticException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Calculated property '{0}' produces a cycle via '{1}'.", this.Source, memberString));
                    }

                    // Pushes the property, precompiles its formula and copies the formula's first
                    // child with "Current" set to this access's source. The copy shares the
                    // visited stack and is validated with this node as Parent. The pop afterwards
                    // restores the stack for sibling accesses.
                    if (calculatedProperty != null && this.Children.Count > 0) {
                        this.VisitedCalculatedProperties.Push(calculatedProperty);
                        CalculatedProperty = true;
                        calculatedProperty.PreCompileFormula(this.VisitedCalculatedProperties);
                        CalculatedPropertyTree = RewriteCalculatedProperty(calculatedProperty.CompiledFormula.Ast.Children[0] as DaldaViaCommonTree, this.Source);
                        CalculatedPropertyTree.Parent = this;
                        CalculatedPropertyTree.VisitedCalculatedProperties = this.VisitedCalculatedProperties;
                        CalculatedPropertyTree.Validate(modelElement, IgnorePermissions);
                        this.VisitedCalculatedProperties.Pop();
                    }

                    TextProperty tp = modelProp as TextProperty;
                    if(tp != null && Model.GetModel(this.SourceEntity) != null) {
                        this.IsLocalized = tp.IsLocalized;
                    }
                }

                // Checks the final name, which may be prefixed. Properties, relations, id names,
                // "IsReadOnly" and "Me" are accepted, and anything else raises a
                // SemanticException.
                var propertyName = this.Member;
                if (!this.SourceEntity.Properties.Contains(propertyName) && !this.SourceEntity.Relations.Contains(propertyName) && 
                    !propertyName.EqualsNamePlusUuid( this.SourceEntity.Name ) && !propertyName.EqualsNamePlusUuid(this.SourceEntity.NonPrefixedName) && !propertyName.Equals("IsReadOnly")
                     && !propertyName.Equals("Me") ) {
                    throw new SemanticException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Property with name '{0}' does not exist in Entity '{1}'", propertyName, this.SourceEntity.Name));
                }
            }
        }

        protected override void ValidateEnvironment(ModelElement modelElement) {
            base.ValidateEnvironment(modelElement);
            // The calculated tree is linked only through its Parent and this property, not added
            // to Children, so it gets this node's environment and flags explicitly here.
            if (this.CalculatedPropertyTree != null) {
                this.CalculatedPropertyTree.ValidateEnvironment(modelElement, this.Environment, this.IgnorePermissions, this.SkipEveryQuerySetEvaluation);
            }
        }
        #region DuplicateTree

        private static DaldaViaCommonTree DuplicateNode(QueryLanguageTreeAdaptor treeAdaptor, DaldaViaCommonTree node, string alias) {
            // Creates a new node from the same token. Only identifiers whose text is "Current" are
            // swapped for a fresh identifier holding the alias.
            DaldaViaCommonTree newNode = treeAdaptor.Create(node.Token) as DaldaViaCommonTree;
            if (newNode.Type == IdentifierTokenType && newNode.Text == "Current") {
                newNode = treeAdaptor.Create(IdentifierTokenType, alias) as DaldaViaCommonTree;
            }
            return newNode;
        }
        /// <summary>
        /// Registers the path, resolves its join and moves SourceEntity to the target of the last
        /// relation in the path.
        /// </summary>
        private void AddRelationAndSetSourceEntity(AstSourceContext sourceContext, String[] relationReferencePath) {
            sourceContext.AddIncludedRelation(relationReferencePath);
            this.RelationReference = sourceContext.FindRelationReference(relationReferencePath);
            this.SourceEntity = this.RelationReference.ReferencedRelation.Target;
        }
        private DaldaViaCommonTree DuplicateTree(QueryLanguageTreeAdaptor treeAdaptor, DaldaViaCommonTree tree, string alias) {
            return this.DuplicateTree(treeAdaptor, tree, null, alias);
        }

        /// <summary>
        /// Copies the tree recursively, keeping each node's child index.
        /// </summary>
        private DaldaViaCommonTree DuplicateTree(QueryLanguageTreeAdaptor treeAdaptor, DaldaViaCommonTree tree, DaldaViaCommonTree parent, string alias) {
            if (tree == null) return null;

            var result = DuplicateNode(treeAdaptor, tree, alias);
            treeAdaptor.SetChildIndex(result, treeAdaptor.GetChildIndex(tree));
            treeAdaptor.SetParent(result, parent);


            for (int i = 0; i < treeAdaptor.GetChildCount(tree); i++) {
                var childTree = treeAdaptor.GetChild(tree, i) as DaldaViaCommonTree;
                var newChild = DuplicateTree(treeAdaptor, childTree, tree, alias);
                treeAdaptor.AddChild(result, newChild);

                // A copied member access that has no path yet receives this access's path
                // segments. For Current.Price copied for A.R1.Total: after "A" is added, R1 is
                // appended, then Price, giving A.R1.Price. With three children its path is no
                // longer null, so nothing more is appended.
                var resultAstMemberAccess = result as AstMemberAccess;
                var astMemberAccess = tree as AstMemberAccess;
                if (resultAstMemberAccess != null && this.HasRelationReferencePath && resultAstMemberAccess.RelationReferencePath == null) {
                    foreach (String relationName in this.RelationReferencePath) {
                        var idNode = treeAdaptor.Create(IdentifierTokenType, relationName) as DaldaViaCommonTree;
                        treeAdaptor.AddChild(resultAstMemberAccess, idNode);
                    }

                    if (astMemberAccess.HasRelationReferencePath) {
                        foreach (String relationName in astMemberAccess.RelationReferencePath) {
                            var idNode = treeAdaptor.Create(IdentifierTokenType, relationName) as DaldaViaCommonTree;
                            treeAdaptor.AddChild(resultAstMemberAccess, idNode);
                        }
                    }
                }
            }
            return result;
        }
        #endregion

    }
}
