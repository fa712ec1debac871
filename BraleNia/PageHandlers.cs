/*
 * Three single-method page callbacks that take no arguments.
 */
using Utils;

namespace BraleNia;

public interface IOnNewScan
{
	void NewScan();
}
public interface IOnPrintRequest
{
	void Print();
}
public interface IOnClosePage
{
	void Close();
}
