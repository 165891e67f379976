/*
 * Supplies the Spanish texts for the document store screens. A caller passes a brace-wrapped
 * Portuguese key and the current text and tooltip by reference, and Translate overwrites them only
 * when it knows the key. The class also hands out the Spanish property-grid wrappers for documents
 * and entities, so choosing this translator changes both the screen labels and the grid captions.
 * Its ID, "ESP", is what the report code compares against when it picks the Spanish history
 * stylesheet; any other ID falls back to Portuguese.
 */
using System;
using Sage.DigitalArchive.Presenter.DefaultView;
using Sage.DigitalArchive.Model;
using System.Windows.Forms;

namespace Sage.DigitalArchive.Presenter
{
  /// <summary>
  /// Every interface member is implemented explicitly, so these methods can be reached only through
  /// an IDocStoreTranslator reference, not through an ESPDocStoreTranslator variable.
  /// </summary>
  class ESPDocStoreTranslator : Presenter.IDocStoreTranslator
  {
    #region IDocStoreTranslator Members

    /// <summary>
    /// DocStoreReport.ToHtml compares this value with "ESP" exactly, so a change of spelling or
    /// case would make reports fall back to the Portuguese stylesheet.
    /// </summary>
    string IDocStoreTranslator.ID()
    {
        return "ESP";
    }
    #region ESP translations
    /// <summary>
    /// Both strings are in-out. translation must hold the caller's fallback text before the call
    /// and keeps it when the key is not matched. tooltipTranslation is written only by the
    /// confirmation-question keys. A null key throws on StartsWith.
    /// </summary>
    void IDocStoreTranslator.Translate(String key, ref String translation, ref String tooltipTranslation)
        {
            // Keys that do not start with a brace are treated as literal text and pass through
            // untouched; for example, a column header of "Nome" stays "Nome".
            if (key.StartsWith("{"))
            {
                // Upper-casing makes the match case-insensitive, so "{novo}" and "{Novo}" both
                // reach the "{NOVO}" case and give "Nuevo".
                switch (key.ToUpper())
                {
                    // The position of the default label makes no difference in C#. It runs only
                    // when no case matches, and it leaves both ref strings as they came in.
                    default:
                        break;

                    case "{ARQUIVO DIGITAL}":
                        {
                            translation = "Archivo digital";
                            break;
                        }

                    case "{ARQUIVO}":
                        {
                            translation = "Archivo";
                            break;
                        }
                    case "{REGISTO}":
                        {
                            translation = "Registro";
                            break;
                        }

                    case "{ENTIDADE}":
                        {
                            translation = "Entidad";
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
                            translation = "Nuevo";
                            break;
                        }

                    case "{NOME}":
                        {
                            translation = "Nombre";
                            break;
                        }

                    case "{CATEGORIA}":
                        {
                            translation = "Categoría";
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
                            translation = "SOLO LECTURA";
                            break;
                        }

                    // Question keys return a format text with numbered placeholders for the caller
                    // to fill, plus a short tooltip text; here {0} takes the document name.
                    case "{REMOVER ITEM?}":
                        {
                            translation = "¿Eliminar el documento '{0}' del Archivo Digital?";
                            tooltipTranslation = "¿Eliminar?";
                            break;
                        }
                    case "{REMOVER ENTIDADE?}":
                        {
                            translation = "¿Eliminar todos los documentos de la entidad ‘{0}’ del Archivo Digital?";
                            tooltipTranslation = "¿Eliminar?";
                            break;
                        }

                    case "{EXPORTAR EDIÇÃO?}":
                        {
                            translation = "¿Exportar el documento '{0}' para edición?";
                            tooltipTranslation = "¿Exportar?";
                            break;
                        }

                    // In the EDITAR and ACTUALIZAR pairs, {1} and {2} take the two compared values
                    // in the order the sentence names them. The ACTUALIZAR variants add {3}, the
                    // file that would replace the archived copy.
                    case "{EDITAR ITEM MAIS RECENTE?}":
                        {
                            translation = "El documento ‘{0}’ es más reciente ({1}) que el almacenado en el Archivo Digital ({2}).\n\n¿Desea sustituirlo por el del Archivo Digital (más antiguo)?";
                            tooltipTranslation = "¿Editar?";
                            break;
                        }

                    case "{EDITAR ITEM MAIS PEQUENO?}":
                        {
                            translation = "El documento ‘{0}’ es más mayor ({1}) que el almacenado en el Archivo Digital ({2}).\n\n¿Desea sustituirlo por el del Archivo Digital (más pequeño)?";
                            tooltipTranslation = "¿Editar?";
                            break;
                        }

                    case "{ACTUALIZAR ITEM MAIS RECENTE?}":
                        {
                            translation = "El documento archivado '{0}' ({1}) es más reciente que el fichero indicado ({2}).\n\n¿Desea sustituirlo por ‘{3}’ (más antiguo)?";
                            tooltipTranslation = "¿Actualizar?";
                            break;
                        }

                    case "{ACTUALIZAR ITEM MAIS PEQUENO?}":
                        {
                            translation = "El documento archivado '{0}' ({1}) es mayor que el fichero indicado ({2}).\n\n¿Desea sustituirlo por ‘{3}’ (más pequeño)?";
                            tooltipTranslation = "Actualizar";
                            break;
                        }

                    // {1} receives the moment the archived document was modified.
                    case "{ACTUALIZAR ITEM ALTERADO?}":
                        {
                            translation = "El documento archivado '{0}' se ha modificado el {1}.\n\n¿Desea actualizar el Archivo Digital?";
                            tooltipTranslation = "Actualizar";
                            break;
                        }

                    // {0} takes the category name; {1} and {2} say where that category is already
                    // in use.
                    case "{CATEGORIA UNICA!}":
                        {
                            translation = "La Categoría '{0}' debe ser única. \n\nCategoría en uso en el documento {1} de {2}";
                            tooltipTranslation = "Actualizar";
                            break;
                        }

                    // The plain labels that follow set no tooltip. Keys that begin with an
                    // ampersand keep it, so the translated caption still marks a Windows Forms
                    // access key.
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
                            translation = "Borrar";
                            break;
                        }

                    case "{IMPORTAR}":
                        {
                            translation = "Importar";
                            break;
                        }

                    case "{HISTÓRICO}":
                        {
                            translation = "Historial";
                            break;
                        }

                    case "{RELATÓRIO}":
                        {
                            translation = "Informe";
                            break;
                        }

                    case "{&IMPRIMIR}":
                        {
                            translation = "&Imprimir";
                            break;
                        }

                    case "{&FECHAR}":
                        {
                            translation = "&Cerrar";
                            break;
                        }

                    case "{&ACTUALIZAR}":
                        {
                            translation = "&Actualizar";
                            break;
                        }

                    // These are the filter option labels: all, modified and removed.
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
                            translation = "Modificados";
                            break;
                        }

                    case "{REMOVIDOS}":
                        {
                            translation = "Borrados";
                            break;
                        }

                }
            }
        }
        #endregion

    /// <summary>
    /// Returns a new Spanish wrapper for one document, so a property grid shows its fields with
    /// Spanish captions and categories.
    /// </summary>
    PropertyGridStoreItemBase IDocStoreTranslator.GetPropertyGridStoreItem(DocStoreItem item)
    {
        return new Sage.DigitalArchive.Presenter.DefaultView.ESPPropertyGridStoreItem(item);
    }

    /// <summary>
    /// Returns a new ESPPropertyGridStoreContainer over the given entity; each call creates a fresh
    /// wrapper.
    /// </summary>
    PropertyGridStoreContainerBase IDocStoreTranslator.GetPropertyGridStoreContainer(DocStoreContainer container)
    {
        return new Sage.DigitalArchive.Presenter.DefaultView.ESPPropertyGridStoreContainer(container);
    }

    #endregion
}
}
