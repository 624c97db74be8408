/*
 * Describes one filter the user has selected: its name, the Type it targets and its sort order, as
 * Ordine. None of its properties raise PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace AuditManager.Data
{
    public class ValoriFiltroSelezionati : INotifyPropertyChanged
    {
        public int ID { get; set; }
        public string Nome { get; set; }
        public Type TargetType { get; set; }
        public string NomeFiltro { get; set; }
        public int Ordine { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
