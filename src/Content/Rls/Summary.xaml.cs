/*
 * Builds a formatted summary of the pending setup run in a rich text control each time the page is
 * shown, reading every value from the shared DialogConnector.Obj state. The constructor sets the
 * view model and, only in uninstall mode, adjusts the release page's post-install checkbox once.
 * OnNavigatedTo first clears the box's text and then appends paragraphs to RtfFlow in a fixed
 * order: a title chosen by run mode, the main installation path and its comment, the setups to be
 * activated, the lines of the summary text with their inline tags, the referenced releases, a
 * repair warning and trailing spacing. A local flag set when an update finds an older version
 * suppresses both the superscript indices in the summary lines and the referenced release list, so
 * these two parts stay consistent.
 */
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace torneTec.SetupGen.MasterSetup.Content.Rls
{
    /// <summary>
    /// Interaction logic for Summary.xaml
    /// </summary>
    public partial class Summary : ContentBase, IContent
    {
        #region Constructor

        /// <summary>Initializes a new instance of the <see cref="Summary"/> class.</summary>
        public Summary()
        {
            InitializeComponent();
            DataContext = new SummaryViewModel();

            // Runs once per page instance, not on every navigation, so a run mode change after
            // construction does not repeat this call.
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Uninstall)
            {
                Pages.Release.SetPostInstallCheckboxRunIm();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Logic that should be performed as soon as the control gets visible.
        /// The <paramref name="e">NavigationEventArgs</paramref> could be used to get a reference
        /// to the parent ModernFrame.
        /// Defines also the style of the look of the control (style blocks)."/>
        /// </summary>
        /// <param name="e"><see cref="NavigationEventArgs"/></param>
        public void OnNavigatedTo(NavigationEventArgs e)
        {
            // The base class handling runs before any content is built, and the release page
            // checkbox is updated on every visit, not only the first.
            base.OnNavigatedTo(e);

            Pages.Release.ShowImCheckBox(DialogConnector.Obj.ShowInstallationManagerCheckBox);

            // Stays false unless an install in update mode finds an older version; it later hides
            // the superscript indices and the referenced release list.
            bool olderGrIsFound = false;

            // in case of updating a GR check, if an older version is found in the GlobalInstallationPath
            if ((DialogConnector.Obj.RunMode == InstallStateEnum.Install) && (DialogConnector.Obj.UpdateSetup))
            {
                // A null or empty result means no older version was found; any other string counts
                // as found, whatever its content.
                var valueExpected = DialogConnector.Obj.FindOlderGrVersion();

                // an older version was found
                if (!string.IsNullOrEmpty(valueExpected))
                {
                    olderGrIsFound = true;
                }
            }

            // Selecting everything and setting the selection text to empty clears the box before
            // the new summary paragraphs are appended.
            RtfBox.SelectAll();

            // Clear the current text before appending
            RtfBox.Selection.Text = string.Empty;

            // Enable the BtnBack button
            BtnBack.IsEnabled = true;

            // Create a new Paragraph for the first dynamic part
            var firstPara = new Paragraph { Style = Application.Current.Resources["SummaryTitle1"] as Style };

            // Append text to the RichTextBox based on condition
            switch (DialogConnector.Obj.RunMode)
            {
                // Each case formats the same release label into a mode-specific resource string;
                // newlines in the label become spaces so the title stays on one line.
                case InstallStateEnum.Install:
                    firstPara.Inlines.Add(
                        string.Format(Properties.Resources.Installation_of_Release,
                            DialogConnector.Obj.ReleaseLabel.Replace('\n', ' ')));
                    break;
                case InstallStateEnum.Modify:
                    firstPara.Inlines.Add(
                        string.Format(Properties.Resources.Modification_of_Release,
                            DialogConnector.Obj.ReleaseLabel.Replace('\n', ' ')));
                    break;
                case InstallStateEnum.Repair:
                    firstPara.Inlines.Add(
                        string.Format(Properties.Resources.Repair_of_Release,
                            DialogConnector.Obj.ReleaseLabel.Replace('\n', ' ')));
                    break;
                case InstallStateEnum.Uninstall:
                    firstPara.Inlines.Add(
                        string.Format(Properties.Resources.Uninstall_Release,
                            DialogConnector.Obj.ReleaseLabel.Replace('\n', ' ')));
                    break;
                default:
                    // Any run mode outside the four handled values stops the page build with an
                    // exception, so no partial summary is produced.
                    throw new ArgumentOutOfRangeException();
            }

            RtfFlow.Blocks.Add(firstPara);

            // Create a new Paragraph for the first permanent part (fixed text)
            var secondPara = new Paragraph { Style = Application.Current.Resources["SummaryHeading1"] as Style };
            secondPara.Inlines.Add(Properties.Resources.Main_installation_path);
            RtfFlow.Blocks.Add(secondPara);

            // Create a new Paragraph for the installation path
            var thirdPara = new Paragraph();

            thirdPara.Inlines.Add(DialogConnector.Obj.GlobalInstallationPath);
            thirdPara.Style = Application.Current.Resources["SummaryBold"] as Style;

            // Append to the RichTextBox
            RtfFlow.Blocks.Add(thirdPara);

            // Create a new Paragraph for the last option dependent text
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Modify
                || DialogConnector.Obj.RunMode == InstallStateEnum.Install)
            {
                var fourthPara = new Paragraph
                { Style = Application.Current.Resources["SummaryItalic"] as Style };

                // Left margin 12 indents the comment under the path; top 2 and bottom 10 keep it
                // close to the path and apart from the next heading.
                fourthPara.Margin = new Thickness(12, 2, 0, 10);

                fourthPara.Inlines.Add(DialogConnector.Obj.InstallationPathComment);
                RtfFlow.Blocks.Add(fourthPara);
            }

            // A null list and an empty list both omit the whole activation section, heading
            // included.
            if (DialogConnector.Obj.SetupsToBeActivated != null)
            {
                var setupsToBeActivated = DialogConnector.Obj.SetupsToBeActivated;

                if (setupsToBeActivated.Count > 0)
                {
                    // Create a new Paragraph for the permanent part 2
                    var permanentPara5 = new Paragraph();
                    permanentPara5.Inlines.Add(Properties.Resources.Summary_Header_ActiveInstallations);
                    permanentPara5.Style = Application.Current.Resources["SummaryHeading1"] as Style;
                    RtfFlow.Blocks.Add(permanentPara5);

                    // Create a new Paragraph for the comment text part
                    var permanentPara6 = new Paragraph();
                    permanentPara6.Style = Application.Current.Resources["SummaryItalic"] as Style;
                    permanentPara6.Inlines.Add(Properties.Resources.Summary_Please_review_the_changes_);
                    RtfFlow.Blocks.Add(permanentPara6);


                    var activationsPara = new Paragraph { Style = Application.Current.Resources["SummaryBold"] as Style };
                    activationsPara.Margin = new Thickness(12, 2, 0, 10);

                    // Every activation is followed by a newline inside one bold paragraph, so the
                    // entries show as separate lines within a single indented block.
                    foreach (var activation in setupsToBeActivated)
                    {
                        activationsPara.Inlines.Add(activation + "\n");
                    }

                    RtfFlow.Blocks.Add(activationsPara);
                }
            }

            // Create a new Paragraph for each line of the summary text
            using (var reader = new StringReader(DialogConnector.Obj.Summary))
            {
                string line;

                // Lines that are empty or only whitespace are skipped, so blank lines in the
                // summary text add no paragraphs.
                while ((line = reader.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(line.Trim()))
                    {
                        var fifthPara = new Paragraph();

                        // Tags are tested in this order and only the first match applies: a line
                        // holding both [b] and [i] becomes a heading, and [i] with [p] is checked
                        // before plain [i].
                        if (line.Contains("[b]"))
                        {
                            line = line.Replace("[b]", string.Empty);
                            line = line.Replace("[/b]", string.Empty);

                            fifthPara.Style = Application.Current.Resources["SummaryHeading1"] as Style;
                            fifthPara.Inlines.Add(line);
                        }
                        else if (line.Contains("[i]") && line.Contains("[p]"))
                        {
                            line = line.Replace("[i]", string.Empty);
                            line = line.Replace("[/i]", string.Empty);
                            line = line.Replace("[p]", "#");
                            line = line.Replace("[/p]", string.Empty);

                            // The "[p]" tag was just replaced by '#', so "[i]Text[/i][p]2[/p]"
                            // becomes "Text#2" and splits at its last '#' into text "Text" and
                            // index "2"; a '#' inside the text stays in the text.
                            var text = line.Substring(0, line.LastIndexOf('#'));
                            // The index after the last '#' is added as a superscript run only when
                            // no older version was found, matching the numbering of the referenced
                            // release list below.
                            var index = line.Substring(line.LastIndexOf('#') + 1);

                            // This branch sets no paragraph style, so the text keeps the default
                            // style and only the index run is styled.
                            fifthPara.Inlines.Add(text);
                            if (!olderGrIsFound)
                            {
                                fifthPara.Inlines.Add(new Run(index) { Style = Application.Current.Resources["SummarySuperscript"] as Style });
                            }
                        }
                        else if (line.Contains("[i]"))
                        {
                            line = line.Replace("[i]", string.Empty);
                            line = line.Replace("[/i]", string.Empty);
                            fifthPara.Style = Application.Current.Resources["SummaryItalic"] as Style;
                            fifthPara.Inlines.Add(line);
                        }
                        else if (line.Contains("[x]"))
                        {
                            line = line.Replace("[x]", string.Empty);
                            line = line.Replace("[/x]", string.Empty);
                            fifthPara.Style = Application.Current.Resources["SummaryBold"] as Style;
                            fifthPara.Inlines.Add(line);
                        }
                        else if (line.Contains("[n]"))
                        {
                            line = line.Replace("[n]", string.Empty);
                            line = line.Replace("[/n]", string.Empty);
                            // Tags are removed and the line keeps its text, but the paragraph
                            // takes the blank style.
                            fifthPara.Style = Application.Current.Resources["SummaryBlank"] as Style;
                            fifthPara.Inlines.Add(line);
                        }
                        else
                        {
                            // Untagged lines are added unchanged with the default paragraph style.
                            fifthPara.Inlines.Add(line);
                        }

                        RtfFlow.Blocks.Add(fifthPara);
                    }
                }
            }

            var referencedReleaseList = new List<string>();

            // When an older version was found the list stays empty, so the section below appears
            // only if the empty reference hint is enabled.
            if (!olderGrIsFound)
            {
                // get referenced references
                referencedReleaseList = DialogConnector.Obj.ReferencedReleases;
            }

            // The heading and comment appear when there are references or when the hint is forced,
            // so an empty list can still show the heading with no names.
            if ((referencedReleaseList.Count > 0) || (DialogConnector.Obj.ShowEmptyReferenceHint))
            {
                // Create a new Paragraph for the second permanent part (fixed text)
                var permanentPara2 = new Paragraph();
                permanentPara2.Style = Application.Current.Resources["SummaryHeading1"] as Style;
                permanentPara2.Inlines.Add(Properties.Resources.Summary_OnNavigatedTo_Referenced_Releases);
                RtfFlow.Blocks.Add(permanentPara2);

                Paragraph summaryReferencedReleases = null;
                if (referencedReleaseList.Count > 0)
                {
                    summaryReferencedReleases = new Paragraph { Style = Application.Current.Resources["SummaryBold"] as Style };

                    // Every entry but the last gets a superscript number, a non-breaking space and
                    // a trailing comma; for [A, B, C] the result reads 1 A, 2 B, 3 C with the
                    // numbers raised and no comma after C.
                    for (int i = 0; i < referencedReleaseList.Count - 1; i++)
                    {
                        summaryReferencedReleases.Inlines.Add(new Run($"{i + 1}{(char)160}") { Style = Application.Current.Resources["SummarySuperscript"] as Style });
                        summaryReferencedReleases.Inlines.Add(new Run($"{referencedReleaseList[i]}, "));
                    }
                    // The last entry is written outside the loop so it takes a space instead of a
                    // comma; the Count check above makes this index valid.
                    summaryReferencedReleases.Inlines.Add(new Run($"{referencedReleaseList.Count}{(char)160}") { Style = Application.Current.Resources["SummarySuperscript"] as Style });
                    summaryReferencedReleases.Inlines.Add(new Run($"{referencedReleaseList[referencedReleaseList.Count - 1]} "));

                    RtfFlow.Blocks.Add(summaryReferencedReleases);
                }

                var summaryReferencedReleaseComment = new Paragraph { Style = Application.Current.Resources["SummaryItalic"] as Style };

                summaryReferencedReleaseComment.Margin = new Thickness(12, 2, 0, 10);
                // In repair mode the comment paragraph is still added but left empty, keeping the
                // same spacing under the heading.
                if (DialogConnector.Obj.RunMode != InstallStateEnum.Repair)
                {
                    summaryReferencedReleaseComment.Inlines.Add(DialogConnector.Obj.ReleaseReferencePathComment);
                }

                RtfFlow.Blocks.Add(summaryReferencedReleaseComment);
            }


            if (DialogConnector.Obj.RunMode == InstallStateEnum.Repair)
            {
                var reinstallationTitle = new Paragraph { Style = Application.Current.Resources["SummaryHeading1"] as Style };
                // This heading text is a fixed string rather than a resource, unlike the other
                // headings.
                reinstallationTitle.Inlines.Add("Beware");
                RtfFlow.Blocks.Add(reinstallationTitle);

                var repairInstallationText = new Paragraph { Style = Application.Current.Resources["SummaryItalic"] as Style };
                repairInstallationText.Margin = new Thickness(12, 2, 0, 10);

                // The plural item name is lowercased before it goes into the repair comment; a
                // second resource text is appended to the same paragraph.
                repairInstallationText.Inlines.Add(
                    string.Format(Properties.Resources.Summary_RepairComment_Include,
                    DialogConnector.Obj.ItemNamePlural.ToLower()));

                repairInstallationText.Inlines.Add(Properties.Resources.SummaryRepairComment_Indiv);
                RtfFlow.Blocks.Add(repairInstallationText);
            }

            // Create a new Paragraph as trailing spacing
            var ninthPara = new Paragraph();
            // An empty paragraph with top margin 20 and bottom margin 10 leaves space after the
            // last section so the summary does not end at the box edge.
            ninthPara.Margin = new Thickness(0, 20, 0, 10);
            ninthPara.Inlines.Add(string.Empty);
            RtfFlow.Blocks.Add(ninthPara);
        }

        #endregion
    }
}
