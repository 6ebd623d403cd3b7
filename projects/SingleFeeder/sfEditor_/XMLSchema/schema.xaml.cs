using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml;
using System.IO;
using System.Reflection;
using Microsoft.VisualBasic;
using Microsoft.Win32;

using Telerik.Windows.Controls;

namespace sfEditor_.XMLSchema {
    /// <summary>
    /// Interaktionslogik für schema.xaml
    /// </summary>
    public partial class schemaManagement : Window {
        /// <summary>
        /// Schema files live in a Schema folder beside the executable.
        /// </summary>
        private String path = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\Schema";
        private bool needSave = false;
        private bool editMode = false;
        public schemaManagement() {
            InitializeComponent();

            load();
        }

        private void load() {
            //leeren der combobox
            this.rcb_xmlschema.Items.Clear();

            //prüfen ob der Ordner bereits existiert
            if(Directory.Exists(path) == true) {
                //alle in diesem Verzeichnis vorhandenen Dateien werden in die Combobox geschrieben
                string fileName;
                foreach(string file in Directory.GetFiles(path)) {
                    fileName = System.IO.Path.GetFileName(file);
                    this.rcb_xmlschema.Items.Add(fileName);
                }
            } else {
                //falls das Verzeichnis noch nicht vorhanden ist wird es automatisch erstellt
                Directory.CreateDirectory(path);
                // The folder was just created, so the recursive call lists it and stops; with no
                // files the combo box stays empty.
                load();
            }
        }

        /// <summary>
        /// Appends to the caller's list without clearing it and does not create a missing folder.
        /// </summary>
        public void load(ref List<String> schemas) {
            //prüfen ob der Ordner bereits existiert
            if(Directory.Exists(path) == true) {
                //alle in diesem Verzeichnis vorhandenen Dateien werden in die Liste geschrieben
                string fileName;
                foreach(string file in Directory.GetFiles(path)) {
                    fileName = System.IO.Path.GetFileName(file);
                    schemas.Add(fileName);
                }
            }
        }

        /// <summary>
        /// liest die XML-Datei mit dem übergebenen dateinamen und schreibt alle knoten in die elements liste
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="name"></param>
        public void processingXML(ref List<String> elements, string name) {
            try {
                string file = path + "\\" + name;
                if(File.Exists(file) == true) {
                    //Inhalt der Datei auslesen
                    string content = File.ReadAllText(path + "\\" + name);

                    //das XML-Dokument mit dem Datei-Inhalt laden
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, external DTDs and entities referenced by the file are not
                    // fetched.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(content);

                    //alle Tags im XML-Dokument auflisten
                    XmlElement root = xmlDoc.DocumentElement;
                    // Only the direct children of the root are read; their names are the schema
                    // elements, and nested elements are ignored.
                    foreach(XmlNode node in root.ChildNodes) {
                        //und elements übergeben
                        elements.Add(node.Name);
                    }
                }
            } catch(Exception ex) {
                MessageBox.Show("Fehler beim Laden des XML-Schemas");
                Console.Error.Write(ex.Message + " at " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Aktualisiert die rb_schemaElements Auflistung mit den einzelnen Elementen des XML-Schemas
        /// </summary>
        /// <param name="name"></param>
        private void processingXML(string name) {
            try {
                string file = path + "\\" + name;
                if(File.Exists(file) == true) {
                    //Inhalt der Datei auslesen
                    string content = File.ReadAllText(path + "\\" + name);

                    //das XML-Dokument mit dem Datei-Inhalt laden
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(content);

                    //alle Tags im XML-Dokument auflisten
                    XmlElement root = xmlDoc.DocumentElement;
                    foreach(XmlNode node in root.ChildNodes) {
                        //und alle Tags in die rb_schemaElements schreiben
                        this.rlb_schemaElements.Items.Add(node.Name);
                    }
                }
            } catch(Exception ex) {
                MessageBox.Show("Fehler beim Laden des XML-Schemas");
                Console.Error.Write(ex.Message + " at " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Compares against item.Tag of ListViewItem entries, while the list box holds plain
        /// strings elsewhere in this window.
        /// </summary>
        private bool checkContentOfTags(string tagName) {
            foreach(ListViewItem item in this.rlb_schemaElements.Items) {
                if(item.Tag.Equals(tagName)) {
                    return false;
                }
            }
            return true;
        }

        private void rb_addElement_Click(object sender, RoutedEventArgs e) {
            // Adding needs a selected schema.
            if(this.rcb_xmlschema.SelectedItem != null) {
                // A name is rejected when it is empty, contains a space or is already in the list.
                // Other characters that XML does not allow in names only fail when saving.
                if(!this.rlb_schemaElements.Items.Contains(this.tb_elementname.Text) && !this.tb_elementname.Text.Equals("") && !this.tb_elementname.Text.Contains(" ")) {
                    // In edit mode the selected element is replaced: removed, then the new name is
                    // added at the end of the list.
                    if(editMode) {
                        this.rlb_schemaElements.Items.Remove(this.rlb_schemaElements.SelectedItem);
                        this.rlb_schemaElements.Items.Add(this.tb_elementname.Text);
                        needToBeSaved();
                        this.tb_elementname.Clear();
                        editMode = false;
                    } else {
                        this.rlb_schemaElements.Items.Add(this.tb_elementname.Text);
                        needToBeSaved();
                    }
                }
            }
        }

        /// <summary>
        /// Sperren des XML-Schemas-Auswahl, NeuesXML-Schema und des Löschens eines XML-Schemas wenn vorher Änwderungen gemacht wurden.
        /// </summary>
        private void needToBeSaved() {
            // Switching, creating or deleting a schema is blocked until a save, so unsaved element
            // changes are not dropped by reloading the list.
            this.rcb_xmlschema.IsEnabled = false;
            this.rb_deleteXMLSchema.IsEnabled = false;
            this.rb_newXMLSchema.IsEnabled = false;
            needSave = true;
        }


        private void rb_save_Click(object sender, RoutedEventArgs e) {
            if(this.rcb_xmlschema.SelectedItem != null) {
                String filename = this.rcb_xmlschema.SelectedItem.ToString();
                this.rcb_xmlschema.IsEnabled = true;
                this.rb_deleteXMLSchema.IsEnabled = true;
                this.rb_newXMLSchema.IsEnabled = true;
                this.rb_close.IsEnabled = true;
                needSave = false;
                // The whole file is rewritten from the list box, so the saved order is the display
                // order.
                createXML(filename);
            }
        }

        private void createXML(String filename) {
            // prüfen ob der Ordner bereits existiert
            if(Directory.Exists(path) == true) {
                //alle Tags werden in eine neue XML-Datei geschrieben
                try {
                    XmlDocument xmlDoc = new XmlDocument();

                    XmlNode newElem;
                    //alles in ein Tag CONFIG setzen
                    XmlNode rootNode = xmlDoc.CreateElement("config");
                    xmlDoc.AppendChild(rootNode);

                    //jedes Tag durchlaufen und in das XML-Dokument schreiben
                    foreach(String node in this.rlb_schemaElements.Items) {
                        // CreateElement throws on a name that is not valid XML; the catch below
                        // shows a message and the file is left as it was.
                        newElem = xmlDoc.CreateElement(node);
                        rootNode.AppendChild(newElem);
                    }

                    //bei Fehlern muss man im Debug-Modus manuell aus die xml-datei gehen und sie löschen oder überschreiben
                    using(StreamWriter filestream = new StreamWriter(path + "\\" + filename, false)) {
                        //speichern des XML-Dokuments als neues Schema
                        xmlDoc.Save(filestream);
                    }
                } catch(Exception ex) {
                    MessageBox.Show("Fehler bei der XML-Schema Erstellung");
                    Console.Error.Write(ex.Message + " at " + ex.StackTrace);
                    needToBeSaved();
                }
            } else {
                //Ordner erstellen
                Directory.CreateDirectory(path);
                //neue Datei erstellen
                createXML(filename);
            }
        }

        private void rcb_xmlschema_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // The element list is cleared even when nothing is selected, for example after load()
            // clears the combo box.
            this.rlb_schemaElements.Items.Clear();

            if(this.rcb_xmlschema.SelectedItem != null) {
                this.processingXML(rcb_xmlschema.SelectedItem.ToString());
            }
        }

        private void rb_newXMLSchema_Click(object sender, RoutedEventArgs e) {
            string input = Interaction.InputBox("Bitte geben Sie einen Namen für das neue XML-Schema an","Neues XML-Schema","",-1,-1);

            if(input != null && !input.Equals("") && !input.Contains(" ")) {
                //newElement in die ComboBox schreiben
                int i = this.rcb_xmlschema.Items.Add(input+".xml");
                this.rcb_xmlschema.SelectedIndex = i;
            } else {
                MessageBox.Show("Der Name darf nicht leer sein und darf keine Leerzeichen enthalten");
            }
        }

        private void tb_elementname_PreviewKeyDown(object sender, KeyEventArgs e) {
            if(e.Key == Key.Return) {
                // The null event args are not read by the click handler.
                rb_addElement_Click(sender, null);
                tb_elementname.Focus();
            }
        }

        private void rlb_schemaElements_PreviewKeyDown(object sender, KeyEventArgs e) {
            if(e.Key == Key.Delete && rlb_schemaElements.SelectedIndex >= 0) {
                needToBeSaved();
                // needToBeSaved runs first, so the window is already marked as changed when the
                // removal happens.
                rlb_schemaElements.Items.RemoveAt(rlb_schemaElements.SelectedIndex);
            }
        }

        private void rb_deleteXMLSchema_Click(object sender, RoutedEventArgs e) {
            if(this.rcb_xmlschema.SelectedItem != null) {
                // The schema list is reloaded right after the delete, so the element list is
                // cleared as well.
                string schemaName = this.rcb_xmlschema.SelectedItem.ToString();
                //ausgewählte Schema-Datei löschen
                File.Delete(path + "\\" + this.rcb_xmlschema.SelectedItem);
                //Schema-Liste neu laden
                load();
            }
        }

        private void rb_close_Click(object sender, RoutedEventArgs e) {
            if(needSave) {
                if(MessageBoxResult.Yes == MessageBox.Show("Die Änderungen wurden noch nicht gespeichert.\r\nWollen Sie jetzt speichern?", "Nicht gespeichert", MessageBoxButton.YesNo, MessageBoxImage.Question)) {
                    rb_save_Click(sender, null);
                    this.Close();
                } else {
                    this.Close();
                }
            } else {
                this.Close();
            }
        }

        private void rlb_schemaElements_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if(rlb_schemaElements.SelectedItem != null) {
                // Any selection, including one made just to look at an element, switches to edit
                // mode, so the next add replaces that element.
                tb_elementname.Text = (String)rlb_schemaElements.SelectedItem;
                editMode = true;
            }
        }
    }
}
