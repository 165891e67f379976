/*
 * Provides the Portuguese translator, which is the default one, together with static helpers that
 * run any translator over single keys, over texts containing a key, and over the headers, tooltips
 * and link texts of DataGridView columns. The helpers fill the ref strings with a fallback first,
 * so an unmatched key leaves the visible text unchanged; they then write the outcome back to the
 * control or return it. The translator's cases match the Spanish one key for key, and its grid
 * wrappers are the Portuguese PropertyGridStoreItem and PropertyGridStoreContainer.
 */
using System;
using Sage.DigitalArchive.Model;
using Sage.DigitalArchive.Presenter.DefaultView;
using System.Windows.Forms;

namespace Sage.DigitalArchive.Presenter
{
  /// <summary>
  /// Interface members are implemented explicitly. The static helpers below take an
  /// IDocStoreTranslator, so they work with either language.
  /// </summary>
  class DefaultDocStoreTranslator : Presenter.IDocStoreTranslator
  {
    #region IDocStoreTranslator Members

    /// <summary>
    /// DocStoreReport.ToHtml picks the Portuguese stylesheet for this ID, as it does for every ID
    /// other than "ESP".
    /// </summary>
    string IDocStoreTranslator.ID()
    {
        return "PT";
    }
    
    /// <summary>
    /// translation must hold the fallback text before the call. It is replaced only for a known
    /// brace key, matched case-insensitively after ToUpper, and tooltipTranslation is replaced only
    /// for the question keys. Literal texts with no leading brace are returned untouched.
    /// </summary>
    void IDocStoreTranslator.Translate(String key, ref String translation, ref String tooltipTranslation)
    {
        if (key.StartsWith("{"))
        {
            switch (key.ToUpper())
            {
                // Runs only when no case matches, wherever it is placed, and leaves both strings
                // as they were passed in.
                default:
                    break;

                case "{ARQUIVO DIGITAL}":
                    {
                        translation = "Arquivo Digital";
                        break;
                    }

                case "{ARQUIVO}":
                    {
                        translation = "Arquivo";
                        break;
                    }

                case "{REGISTO}":
                    {
                        translation = "Registo";
                        break;
                    }

                case "{ENTIDADE}":
                    {
                        translation = "Entidade";
                        break;
                    }

                case "{ENTIDADES}":
                    {
                        translation = "Entidades";
                        break;
                    }

                case "{DOCUMENTOS}":
                    {
                        translation = "Documentos";
                        break;
                    }

                case "{NOVO}":
                    {
                        translation = "Novo";
                        break;
                    }

                case "{NOME}":
                    {
                        translation = "Nome";
                        break;
                    }

                case "{CATEGORIA}":
                    {
                        translation = "Categoria";
                        break;
                    }

                case "{NOTAS}":
                    {
                        translation = "Notas";
                        break;
                    }

                case "{TIPO}":
                    {
                        translation = "Tipo";
                        break;
                    }

                case "{READ-ONLY}":
                    {
                        translation = "SÓ PARA LEITURA";
                        break;
                    }

                // Question keys give format texts with numbered placeholders for the caller to
                // fill, here {0} for the document name, plus a short tooltip.
                case "{REMOVER ITEM?}":
                    {
                        translation = "Remover o documento '{0}' do Arquivo Digital?";
                        tooltipTranslation = "Remover?";
                        break;
                    }
                case "{REMOVER ENTIDADE?}":
                    {
                        translation = "Remover todos os documentos da entidade '{0}' do Arquivo Digital?";
                        tooltipTranslation = "Remover?";
                        break;
                    }

                case "{EXPORTAR EDIÇÃO?}":
                    {
                        translation = "Exportar o documento '{0}' para edição?";
                        tooltipTranslation = "Exportar?";
                    break;
                }

                // {1} and {2} take the two compared values in the order the sentence names them.
                // The ACTUALIZAR variants add {3}, the file that would replace the archived copy.
                case "{EDITAR ITEM MAIS RECENTE?}":
                    {
                        translation = "O documento '{0}' é mais recente ({1}) do que o armazenado no Arquivo Digital ({2}).\n\nPretende substituí-lo pelo do Arquivo Digital (mais antigo)?";
                        tooltipTranslation = "Editar?";
                        break;
                    }

                case "{EDITAR ITEM MAIS PEQUENO?}":
                    {
                        translation = "O documento '{0}' é maior ({1}) do que o armazenado no Arquivo Digital ({2}).\nPretende substituí-lo pelo do Arquivo Digital (mais pequeno)?";
                        tooltipTranslation = "Editar?";
                        break;
                    }

                case "{ACTUALIZAR ITEM MAIS RECENTE?}":
                    {
                        translation = "O documento arquivado '{0}' ({1}) é mais recente do que o ficheiro indicado ({2}).\n\nPretende substituí-lo pelo '{3}' (mais antigo)?";
                        tooltipTranslation = "Actualizar?";
                        break;
                    }

                case "{ACTUALIZAR ITEM MAIS PEQUENO?}":
                    {
                        translation = "O documento arquivado '{0}' ({1}) é maior do que o ficheiro indicado ({2}).\n\nPretende substituí-lo pelo '{3}' (mais pequeno)?";
                        tooltipTranslation = "Actualizar";
                        break;
                    }

                case "{ACTUALIZAR ITEM ALTERADO?}":
                    {
                        translation = "O documento arquivado '{0}' foi alterado em {1}.\n\nPretende actualizar o Arquivo Digital?";
                        tooltipTranslation = "Actualizar";
                        break;
                    }

                // {0} appears twice and takes the category name both times; {1} and {2} say where
                // the category is already used.
                case "{CATEGORIA UNICA!}":
                    {
                        translation = "A Categoria '{0}' deve ser única!\n\nCategoria '{0}' em uso no documento {1} de {2}";
                        tooltipTranslation = "Actualizar";
                    break;
                }

                case "{ACTUALIZAR}":
                    {
                        translation = "Actualizar";
                        break;
                    }

                case "{EXPORTAR}":
                    {
                        translation = "Exportar";
                        break;
                    }

                case "{EDITAR}":
                    {
                        translation = "Editar";
                        break;
                    }

                case "{REMOVER}":
                    {
                        translation = "Remover";
                        break;
                    }

                case "{IMPORTAR}":
                    {
                        translation = "Importar";
                        break;
                    }

                case "{HISTÓRICO}":
                    {
                        translation = "Histórico";
                        break;
                    }

                case "{RELATÓRIO}":
                    {
                        translation = "Relatório";
                        break;
                    }

                // Ampersand keys keep the ampersand, so the translated caption still marks a
                // Windows Forms access key.
                case "{&IMPRIMIR}":
                    {
                        translation = "&Imprimir";
                        break;
                    }

                case "{&FECHAR}":
                    {
                        translation = "&Fechar";
                        break;
                    }

                case "{&ACTUALIZAR}":
                    {
                        translation = "&Actualizar";
                        break;
                    }

                case "{FILTRO}":
                    {
                        translation = "Filtro";
                        break;
                    }

                case "{TODOS}":
                    {
                        translation = "Todos";
                        break;
                    }

                case "{ALTERADOS}":
                    {
                        translation = "Alterados";
                        break;
                    }

                case "{REMOVIDOS}":
                    {
                        translation = "Removidos";
                        break;
                    }

            }
        }
    }

    /// <summary>
    /// Returns a new Portuguese wrapper for one document, for use in a property grid.
    /// </summary>
    PropertyGridStoreItemBase IDocStoreTranslator.GetPropertyGridStoreItem(DocStoreItem item)
    {
      return new Sage.DigitalArchive.Presenter.DefaultView.PropertyGridStoreItem(item); 
    }

    /// <summary>
    /// Returns a new PropertyGridStoreContainer, whose attributes give Portuguese captions for the
    /// entity's link text and its document count.
    /// </summary>
    PropertyGridStoreContainerBase IDocStoreTranslator.GetPropertyGridStoreContainer(DocStoreContainer container)
    {
        return new Sage.DigitalArchive.Presenter.DefaultView.PropertyGridStoreContainer(container);
    }

    #endregion
    
    /// <summary>
    /// Returns defaultText unless the translator knows key. For example, ("{NOME}", "Name") gives
    /// "Nome" here and "Nombre" with the Spanish translator, while ("Nome", "Name") gives "Name".
    /// The tooltip result is discarded.
    /// </summary>
    internal static string Translate(IDocStoreTranslator translator, string key, string defaultText)
    {
        String translation = defaultText;
        String tooltipTranslation = String.Empty;

        translator.Translate(key, ref translation, ref tooltipTranslation);

        return translation;
    }

    /// <summary>
    /// Translates every column's header and tooltip, and for link columns the cell text as well.
    /// The header text itself is the key, so only headers written as brace keys change.
    /// </summary>
    internal static void Translate(IDocStoreTranslator translator, DataGridView grid)
    {
        foreach (DataGridViewColumn column in grid.Columns)
        {
          Translate(translator, column);

          // Because this is an exact-type test, classes derived from DataGridViewLinkColumn keep
          // their link text untranslated.
          if (column.GetType() == typeof(DataGridViewLinkColumn))
          {
            Translate(translator, (DataGridViewLinkColumn)column);
          }
        }
    }

    /// <summary>
    /// Both values start as the column's current text. An unknown header and its existing tooltip
    /// are therefore written back unchanged, while a question key replaces the tooltip as well.
    /// </summary>
    internal static void Translate(IDocStoreTranslator translator, DataGridViewColumn item)
    {
      String translation = item.HeaderText;
      String tooltipTranslation = item.ToolTipText;

      // A null header skips the translator, whose StartsWith would throw, and null is written
      // back.
      if (translation != null)
      {
        translator.Translate(translation, ref translation, ref tooltipTranslation);
      }

      item.HeaderText = translation;
      item.ToolTipText = tooltipTranslation;
    }

    /// <summary>
    /// Only the link text is translated; any tooltip the key yields goes into a local variable and
    /// is dropped.
    /// </summary>
    internal static void Translate(IDocStoreTranslator translator, DataGridViewLinkColumn item)
    {
      String translation = item.Text;
      String tooltipTranslation = String.Empty;

      if (translation != null)
      {
        translator.Translate(translation, ref translation, ref tooltipTranslation);
      }

      item.Text = translation;
    }

    /// <summary>
    /// Replaces every occurrence of key in textWithKey with its translation, or with defaultText
    /// when the key is unknown. For example, key "{ENTIDADE}" in "{ENTIDADE}: 5" gives "Entidade:
    /// 5". String.Replace is ordinal, so key must appear in textWithKey with the same case as
    /// passed.
    /// </summary>
    internal static string Translate(IDocStoreTranslator translator, string key, string textWithKey, string defaultText)
    {
      String translation = defaultText;
      String tooltipTranslation = String.Empty;

      translator.Translate(key, ref translation, ref tooltipTranslation);

      return textWithKey.Replace(key, translation);
    }
  }
}
