/*
 * Defines create, read, update and delete for one model type over a SQL connection the caller
 * supplies. Reads go by id or by an optional filter string, and update and delete report their
 * outcome as a bool.
 */
using System.Data.SqlClient;
using System.Threading.Tasks;
using CommonUtils.ModelProviders;
using System.Collections.Generic;

namespace VisualRadioPlugin.Utils.Helpers.ModelHelpers {
    public interface IModelSqlProvider<TModel> where TModel : BaseModel {
        Task<TModel> AddAsync(SqlConnection connection, TModel model);
        Task<TModel> GetAsync(SqlConnection connection, int id);
        Task<IEnumerable<TModel>> GetAsync(SqlConnection connection, string filter = null);
        Task<bool> UpdateAsync(SqlConnection connection, TModel model);
        Task<bool> DeleteAsync(SqlConnection connection, int id);
    }
}
