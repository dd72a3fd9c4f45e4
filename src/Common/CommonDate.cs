/*
 * Declares a partial class that can be built without arguments.
 */
namespace ralrinia.Common
{
    public partial class CommonDate
    {
        /// <summary>
        /// The empty body adds no setup logic of its own.
        /// </summary>
        public CommonDate()
        {

        }
    }
}
