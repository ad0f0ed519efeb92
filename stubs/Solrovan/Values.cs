// Stand-in for the host's value tree (Solrovan): settings nodes and event bodies held in memory.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Solrovan
{
    public interface IValue
    {
        string Name { get; }

        object Value { get; }
    }

    /// <summary>A node of named values and child nodes; enumerating it yields the child nodes.</summary>
    public interface IValueContainer : IEnumerable
    {
        string ContainerName { get; }

        IEnumerable Values { get; }

        object GetValue(string name);

        void SetValue(string name, object value);

        IValueContainer FindNode(string name);

        IValueContainer CreateNode(string name, string title);
    }

    public interface IDescription
    {
        string Title { get; }
    }

    public interface IUnique
    {
        string UID { get; }
    }

    public class ValueContainer : IValueContainer
    {
        private class NamedValue : IValue
        {
            public string Name { get; set; }

            public object Value { get; set; }
        }

        private readonly List<NamedValue> _values = new List<NamedValue>();
        private readonly List<IValueContainer> _nodes = new List<IValueContainer>();

        public string ContainerName { get; }

        public IEnumerable Values => _values;

        public ValueContainer(string name, string title)
        {
            ContainerName = name;
        }

        public object GetValue(string name)
        {
            return _values.FirstOrDefault(x => x.Name == name)?.Value;
        }

        public void SetValue(string name, object value)
        {
            var existing = _values.FirstOrDefault(x => x.Name == name);
            if (existing != null)
                existing.Value = value;
            else
                _values.Add(new NamedValue { Name = name, Value = value });
        }

        public IValueContainer FindNode(string name)
        {
            return _nodes.FirstOrDefault(x => x.ContainerName == name);
        }

        public IValueContainer CreateNode(string name, string title)
        {
            var node = new ValueContainer(name, title);
            _nodes.Add(node);
            return node;
        }

        public IEnumerator GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }
    }
}
