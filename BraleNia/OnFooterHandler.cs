/*
 * Routes footer taps to four callbacks given at construction, taken in the order bookshelf,
 * contact, faq, user; a null callback makes its method do nothing.
 */
using System;

namespace BraleNia;

public class OnFooterHandler : IOnFooterHandler
{
	private readonly Action _bookshelf;
	private readonly Action _faq;
	private readonly Action _contact;
	private readonly Action _user;

	public OnFooterHandler(Action bookshelf, Action contact, Action faq, Action user)
	{
		_bookshelf = bookshelf;
		_contact = contact;
		_faq = faq;
		_user = user;
	}

	public void Bookshelf()
	{
		_bookshelf?.Invoke();
	}

	public void Faq()
	{
		_faq?.Invoke();
	}

	public void Contact()
	{
		_contact?.Invoke();
	}

	public void User()
	{
		_user?.Invoke();
	}
}
