/*
 * Abstract base, derived from BaseNotifier, whose subclasses must supply their own text form.
 */
using CommonUtils;

namespace VisualRadioPlugin.BL.Models.Configs.ExternalCommands.Actions
{
    public abstract class BaseSimpleActionParam : BaseNotifier
    {
        /// <summary>
        /// Redeclaring ToString as abstract forces every concrete subclass to override it.
        /// </summary>
        public abstract override string ToString();
    }
}
