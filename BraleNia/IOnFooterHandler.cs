/*
 * Four footer button callbacks, with no arguments and no return values.
 */
using System.Numerics;
using Utils;
using Widgets.Core;
using Widgets.Ext;
namespace BraleNia;

public interface IOnFooterHandler
{
	void Bookshelf();
	void Faq();
	void Contact();
	void User();
}
