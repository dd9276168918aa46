/*
 * Enumerates the comparison operators and operand kinds a model-entity filter can use, including
 * null checks, pattern matches and free text.
 */
namespace DaldaVia.Windows.Controls.ModelEntityControls
{
	public enum ModelEntityFilterOperatorType
	{
		EQUAL,
		DIFFERENT,
		IS_NULL,
		IS_NOT_NULL,
		LESS_THAN,
		LESS_EQUAL_THAN,
		GREATER_THAN,
		GREATER_EQUAL_THAN,
		LIKE,
		NOT_LIKE,
		IS_TRUE,
		IS_FALSE
	}

	public enum ModelEntityFilterType
	{
		MemberAccess,
		String,
		DateTime,
		Boolean,
		Numeric,
		Guid,
		EntityObject,
		Null,
		FreeText
	}
}
