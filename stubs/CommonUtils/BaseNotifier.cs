// Stand-in for CommonUtils (the maker's private library): notifier base, models, collections, helpers.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CommonUtils
{
    public abstract class BaseNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void ManualFirePropertyChanged(string name)
        {
            OnPropertyChanged(name);
        }
    }
}

namespace CommonUtils.ModelProviders
{
    using Newtonsoft.Json;

    public abstract class BaseModel : BaseNotifier
    {
        [JsonProperty(PropertyName = "id")]
        public virtual int Id { get; set; }
    }

    public abstract class BaseNamedModel : BaseModel
    {
        [JsonProperty(PropertyName = "name")]
        public virtual string Name { get; set; }
    }
}

namespace CommonUtils.Annotations
{
    using System;

    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}

namespace CommonUtils.Exceptions
{
    using System;

    public class BusinessException : Exception
    {
        public BusinessException(string message) : base(message)
        {
        }

        public BusinessException(string message, Exception inner_exception) : base(message, inner_exception)
        {
        }
    }
}

namespace CommonUtils.Log.Helpers
{
    using System;
    using System.Text;

    public static class ExceptionExpander
    {
        public static string Expand(Exception exception)
        {
            var builder = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
                builder.AppendLine($"{current.GetType().FullName}: {current.Message}").AppendLine(current.StackTrace);
            return builder.ToString();
        }
    }
}
