/*
 * Abstract base for gadgets. It holds a name, a refresh switch, the shell and a collection of
 * panel templates, and creates panels by handing the request to the template with the given name.
 * Derived classes supply the background load and error events, plus
 * LoadPanelTemplatesConfiguration, Load and Run. Dispose releases the template collection.
 */
using System;
using System.Windows.Forms;

namespace SelteRix
{
    /// <summary>
    /// Gadget genérico, para customização pelo usuário final
    /// </summary>
    public abstract class GenericGadget : IWorkingAreaGadget
    {
        // Informações que devem ser guardadas pelo gadget
        protected string _Name;
                        
        // Flags gerais
        protected bool _SupportsRefresh;

        // Provê informação para o painel qual shell esta associado ao painel criado por esse gadget
        protected IShell _Shell;

        // Lista de objetos para criar os Paineis do Gadget
        protected PanelTemplates _Templates;   // Objetos que criam painéis

        // Inicializa a instância do GenericGadget com valores padrão para as variáveis
        public GenericGadget()
        {
            // Defaults are an empty name, refresh supported and an empty template collection.
            // _Shell stays null until the Shell property is set.
            _Name = "";
            _SupportsRefresh = true;
            _Templates = new PanelTemplates();
        }

        /// <summary>
        /// Inicializa uma nova instância da classe GenericGadget com valores padrão para as variáveis, com
        /// exceção do Name passado
        /// </summary>
        public GenericGadget(string Name) : this()
        {
            // The parameterless constructor runs first, so the templates and the refresh default
            // exist before the name is set.
            _Name = Name;
        }    

        /// <summary>
        /// Recupera o shell associado a este gadget
        /// </summary>
        /// <value>Recupera o shell associado a este gadget</value>
        public virtual IShell Shell
        {
            get
            {
                // Panels reach the shell through panel.Gadget.Shell, as Cache does when it builds
                // its name from the company code.
                return _Shell;
            }
            set
            {
                _Shell = value;
            }
        }

        /// <summary>
        /// Recupera a coleção PanelTemplates associados a esse gadget
        /// </summary>
        public virtual PanelTemplates PanelTemplates
        {
            get
            {
                // Returns the same collection that CreatePanel searches, so templates added
                // through it become creatable.
                return _Templates;
            }
        }
        
        /// <summary>
        /// Name identificado do Gadget
        /// </summary>
        /// <value>Name identificado do Gadget</value>
        public virtual string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        /// <summary>
        /// Informa se o botão de atualização deve estar habilitado quando apresentado o painel deste gadget
        /// </summary>
        /// <value>Informa se o botão de atualização deve estar habilitado quando apresentado o painel deste gadget</value>
        public virtual bool SupportsRefresh
        {
            get
            {
                // Read by the host to decide whether the refresh button of this gadget's panels is
                // enabled.
                return _SupportsRefresh;
            }
            set
            {
                _SupportsRefresh = value;
            }
        }
        
        /// <summary>
        /// Cria instâncias para controle do gadget e retorna um painel em seu estado inicial
        /// </summary>
        /// <param name="templateName">Nome do template de painel a ser criado</param>
        /// <param name="templateParameters">Definição específica do template</param>
        /// <param name="name">Nome identificador do painel</param>
        /// <returns>Painel criado por esse gadget</returns>
        public virtual IWorkingAreaPanel CreatePanel(string templateName, string templateParameters, string name)
        {
            // Procura pelo template correspondente, lançando exceção se não encontrar
            IWorkingAreaPanelTemplate panelTemplate;

            try
            {
                // Looked up by name through the collection's indexer. Any exception it raises is
                // treated as a missing template.
                panelTemplate = _Templates[templateName];
            }
            catch (Exception ex)
            {
                // Example: asking gadget Sales for template Chart gives a ConfigurationException
                // whose text ends with Chart (Sales).
                throw new ConfigurationException("Referência a um PanelTemplate inexistente: " + templateName + " (" + _Name + ")");
            }

            // E simplismente delega a criação para o template

            return panelTemplate.CreatePanel(this, name, templateParameters);
        }

        /// <summary>
        /// Libera os recursos utilizados pelas instâncias associadas a esse gadget
        /// </summary>
        public virtual void Dispose()
        {
            // Only the template collection is released here. An override of Dispose must call the
            // base to keep this.
            _Templates.Dispose(); 
        }

        // Métodos abstratos

        /// <summary>
        /// Evento a ser lançado pelo gadget quando ele precisa carregar algo no background
        /// </summary>
        public abstract event OnStartBackgroundLoad StartBackgroundLoad;
                
        /// <summary>
        /// Evento a ser lançado pelo gadget quando ele acabou de carregar algo no background
        /// </summary>
        public abstract event OnEndBackgroundLoad EndBackgroundLoad;

        /// <summary>
        /// Evento a ser lançado pelo gadget quando acontece um erro que atingiu o gadget e (provavelmente) não 
        /// foi repassada para o painel correspondente
        /// </summary>
        public abstract event OnRaiseException RaiseException;
        
        /// <summary>
        /// Carrega as configurações contidas em PanelTemplates associadas ao gadget
        /// </summary>
        public abstract void LoadPanelTemplatesConfiguration();

        /// <summary>
        /// Executado quando o painel deste gadget for criado/instanciado na bandeja (gerenciado pelo framework)
        /// </summary>
        public abstract void Load(IWorkingAreaPanel panel);

        /// <summary>
        /// Executado quando o painel deste gadget for visualizado pelo usuário (seja ao fundo ou em foco), caso ele possa ser mostrado
        /// </summary>
        public abstract void Run(IWorkingAreaPanel panel);

    }
}
