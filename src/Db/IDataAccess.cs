using CyveLia.Models;

namespace CyveLia.Db;

/// <summary>
/// The store of the machine configurations.
/// </summary>
public interface IDataAccess
{
    Task CreateTable();
    Task<bool> AddItemAsync(TbmConfigBase item);
    Task<bool> DeleteItemAsync(TbmConfigBase item);
    Task<List<TbmConfigBase>> GetItems();
    Task<TbmConfigBase> GetItem(string tbmId);
}
