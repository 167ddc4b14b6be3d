/*
 * Declares a single method, GetPath, that returns a path as a string.
 */
namespace CyveLia.Db;

public interface IDatastoreFolderPathProvider
{
    string GetPath();
}
