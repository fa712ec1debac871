/*
 * Contract for a page that raises VendorPageAction values and can load a URL or print.
 */
namespace BraleNia;

public interface IVendorPage : IPage2<VendorPageAction>
{
  void LoadUrl(string url);
  void Print();
}
