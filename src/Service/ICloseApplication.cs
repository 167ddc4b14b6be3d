/*
 * A service contract with a single parameterless Close call that returns nothing.
 */
namespace CyveLia.Service;

public interface ICloseApplication
{
  void Close();
}
