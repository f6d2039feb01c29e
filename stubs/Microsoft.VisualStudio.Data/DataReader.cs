// Stand-in for the host's data-explorer reader type: the rows an extension returns for a folder.
namespace Microsoft.VisualStudio.Data
{
    public abstract class DataReader
    {
        public abstract bool Read();

        public abstract int ItemCount { get; }

        public abstract string GetName(int index);

        public abstract object GetItem(int index);

        public abstract void Close();
    }
}
