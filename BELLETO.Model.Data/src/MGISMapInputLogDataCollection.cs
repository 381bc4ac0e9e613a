/*
 * ObservableCollection of map input log entries, so bound views are notified as entries are added
 * or removed.
 */
using System.Collections.ObjectModel;

namespace BELLETO.Model.Data
{
    public class MGISMapInputLogDataCollection : ObservableCollection<MGISMapInputLogData>
    {
       
    }
}
