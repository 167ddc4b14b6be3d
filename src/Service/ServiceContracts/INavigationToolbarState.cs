/*
 * An empty contract that declares no members, so implementing it only marks a type.
 */
namespace CyveLia.Service.ServiceContracts;

public interface INavigationToolbarState
{
}
