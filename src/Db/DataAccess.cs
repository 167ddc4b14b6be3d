/*
 * Stores and reads configuration rows of a single table in a SQLite file kept in the folder that
 * the registered path provider returns. The connection opens on first use and is reused
 * afterwards. Each public operation ensures the table exists first, so callers need no setup call.
 * Add and delete report SQLite errors as false, listing reports any error as null, and single
 * lookup lets exceptions through.
 */
using Microsoft.Extensions.DependencyInjection;
using SQLite;
using CyveLia.Models;
using CyveLia.Service;

namespace CyveLia.Db;

class DataAccess : IDataAccess
{
    readonly string m_databaseName = "TbmConfig.db3";

    SQLiteAsyncConnection m_con;

    /// <summary>
    /// Builds the connection on first access and keeps it for every later call.
    /// </summary>
    SQLiteAsyncConnection Con => m_con ?? (m_con = CreateConnection());

    SQLiteAsyncConnection CreateConnection()
    {
        var path = DependencyRegistry.Services.GetService<IDatastoreFolderPathProvider>().GetPath();
        
        EnsureDirectoryExist(path);

        // The second argument is sqlite-net's storeDateTimeAsTicks flag, so DateTime values are
        // stored as tick counts.
        return new SQLiteAsyncConnection(Path.Combine(path, m_databaseName), true);
    }

    public async Task CreateTable()
    {
        await Con.CreateTableAsync<TbmConfigBase>();
    }

    public async Task<bool> AddItemAsync(TbmConfigBase item)
    {
        try
        {
            await CreateTable();
            // A row whose primary key matches is replaced, so adding the same key twice updates
            // instead of failing.
            await Con.InsertOrReplaceAsync(item);
            return true;
        }
        catch (SQLiteException)
        {
            return false;
        }
    }

    public async Task<bool> DeleteItemAsync(TbmConfigBase item)
    {
        try
        {
            await CreateTable();
            await Con.DeleteAsync(item);
            return true;
        }
        catch (SQLiteException e)
        {
            return false;
        }
    }

    public async Task<List<TbmConfigBase>> GetItems()
    {
        try
        {
            await CreateTable();
            return await Con.Table<TbmConfigBase>().ToListAsync();
        }
        catch (Exception e)
        {
            return null;
        }
    }

    public async Task<TbmConfigBase> GetItem(string tbmId)
    {
        // It gives null when no row has that id, also on a fresh database.
        await CreateTable();
        return await Con.Table<TbmConfigBase>().Where(s => s.TbmId == tbmId).FirstOrDefaultAsync();
    }

    #region Helpers
    void EnsureDirectoryExist(string path)
    {
        if (!Directory.Exists(path))
        {
            if (!String.IsNullOrEmpty(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
    #endregion
}
