/*
 * An empty class with only a default constructor and no members.
 */
using System.Web;

public class SecurePrintCls
{
	public SecurePrintCls()
	{
	}
}
