/*
 * Supplies the current user's documents folder as the database storage location.
 */
namespace CyveLia.Db;

public class DatastoreFolderPathProvider : IDatastoreFolderPathProvider
{
    public string GetPath()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    }
}
