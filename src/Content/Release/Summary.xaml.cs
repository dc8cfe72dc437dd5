/*
 * Builds the summary page of the release wizard from the shared DialogConnector.Obj state. The
 * constructor sets a view model and, for uninstalls, presets a checkbox on Pages.Release.
 * OnNavigatedTo first empties the rich text box and then appends paragraphs in a fixed order. The
 * sections are a mode-specific title, the main path and its comment, setups to be activated, the
 * tagged Summary text parsed line by line, the referenced releases, a repair warning and a closing
 * spacer. When an install is an update of an older version, the reference markers and the
 * references list are left out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using torneTec.SetupGen.MasterSetup.Core.Enums;
using torneTec.SetupGen.MasterSetup.DialogConfiguration;
using torneTec.SetupGen.MasterSetup.Pages;
using torneTec.SetupGen.MasterSetup.Properties;
using torneTec.SetupGen.MasterSetup.ViewModels;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;

namespace torneTec.SetupGen.MasterSetup.Content.Release
{
    public partial class Summary : ContentBase, IContent
    {
        public Summary()
        {
            InitializeComponent();
            
            // Each page instance gets its own SummaryViewModel, which is created once here and not
            // replaced when the page is navigated to again.
            DataContext = new SummaryViewModel();
            
            // Runs only at construction, so the Release page's post-install checkbox is set for
            // uninstalls once per page instance, not on every visit.
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Uninstall)
            { 
                Pages.Release.SetPostInstallCheckboxRunIm();
            }
        }

        public new void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Whether the checkbox is shown is re-read on every visit, so a change to the flag on
            // an earlier page takes effect here.
            Pages.Release.ShowImCheckBox(DialogConnector.Obj.ShowInstallationManagerCheckBox);

            // True only when installing as an update and FindOlderGrVersion returns a non-empty
            // string. It then hides the superscript markers in the summary text and the whole
            // referenced-releases list.
            bool bRefreshUpdate = false;
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Install && DialogConnector.Obj.UpdateSetup == true)
            {
                if (!string.IsNullOrEmpty(DialogConnector.Obj.FindOlderGrVersion()))
                {
                    bRefreshUpdate = true;
                }                
            }            

            // Selecting everything and replacing it with empty text clears the previous summary,
            // so returning to this page rebuilds the content rather than appending a second copy.
            RtfBox.SelectAll();
            RtfBox.Selection.Text = string.Empty;
            BtnBack.IsEnabled = true;

            Paragraph p1 = new Paragraph();
            p1.Style = Application.Current.Resources["SummaryTitle1"] as Style;
            // Any run mode other than the four handled ones throws ArgumentOutOfRangeException.
            // Newlines in the label become spaces, so a label "Release\n2" is shown in the title
            // as "Release 2".
            switch (DialogConnector.Obj.RunMode)
            {
                case InstallStateEnum.Install:
                    p1.Inlines.Add(string.Format(Resources.Installation_of_Release, DialogConnector.Obj.ReleaseLabel.Replace('\n', ' ')));
                    break;
                case InstallStateEnum.Modify:
                    p1.Inlines.Add(string.Format(Resources.Modification_of_Release, DialogConnector.Obj.ReleaseLabel.Replace('\n', ' ')));
                    break;
                case InstallStateEnum.Repair:
                    p1.Inlines.Add(string.Format(Resources.Repair_of_Release, DialogConnector.Obj.ReleaseLabel.Replace('\n', ' ')));
                    break;
                case InstallStateEnum.Uninstall:
                    p1.Inlines.Add(string.Format(Resources.Uninstall_Release, DialogConnector.Obj.ReleaseLabel.Replace('\n', ' ')));
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
            RtfFlow.Blocks.Add(p1);

            Paragraph p2 = new Paragraph();
            p2.Style = Application.Current.Resources["SummaryHeading1"] as Style;
            p2.Inlines.Add(Resources.Main_installation_path);
            RtfFlow.Blocks.Add(p2);

            Paragraph p3 = new Paragraph();
            p3.Inlines.Add(DialogConnector.Obj.GlobalInstallationPath);
            p3.Style = Application.Current.Resources["SummaryBold"] as Style;
            RtfFlow.Blocks.Add(p3);

            //if we are in modify or install mode then display the comment for specifying installation path:
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Modify || DialogConnector.Obj.RunMode == InstallStateEnum.Install)
            {
                // The path comment appears only for Modify and Install, indented 12 units with
                // extra space below.
                Paragraph p3a = new Paragraph();
                p3a.Style = Application.Current.Resources["SummaryItalic"] as Style;
                p3a.Margin = new Thickness(12, 2, 0, 10);
                p3a.Inlines.Add(DialogConnector.Obj.InstallationPathComment);               
                RtfFlow.Blocks.Add(p3a);
            }

            //if we have setups to be activated, list them
            if (DialogConnector.Obj.SetupsToBeActivated != null)
            {
                // A null list is skipped by the check above, and an empty list adds no heading
                // either.
                List<string> myList = DialogConnector.Obj.SetupsToBeActivated;
                if (myList.Count > 0)
                {
                    Paragraph pInstallOn = new Paragraph();
                    pInstallOn.Inlines.Add(Resources.Summary_Header_ActiveInstallations);
                    pInstallOn.Style = Application.Current.Resources["SummaryHeading1"] as Style;
                    RtfFlow.Blocks.Add(pInstallOn);

                    Paragraph pInstallComment = new Paragraph();
                    pInstallComment.Style = Application.Current.Resources["SummaryItalic"] as Style;
                    pInstallComment.Inlines.Add(Resources.Summary_Please_review_the_changes_);
                    RtfFlow.Blocks.Add(pInstallComment);

                    Paragraph pInstallOn2 = new Paragraph();
                    pInstallOn2.Style = Application.Current.Resources["SummaryBold"] as Style;
                    pInstallOn2.Margin = new Thickness(12, 2, 0, 10);

                    // All names share one bold paragraph, and the "\n" after each puts every name
                    // on its own line.
                    foreach (string addnText in myList)
                    {
                        pInstallOn2.Inlines.Add(addnText + "\n");
                    }
                    RtfFlow.Blocks.Add(pInstallOn2);
                }
            }

            // Lines that are empty or whitespace-only are dropped. Tags are tested in order [b],
            // [i] with [p], [i], [x], [n], and the first match decides the style. A line
            // containing both [b] and [i] therefore becomes a heading that still shows its [i]
            // tags.
            using (var sr = new StringReader(DialogConnector.Obj.Summary))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(line.Trim()))
                    {
                        Paragraph p4 = new Paragraph();
                        if (line.Contains("[b]"))
                        {
                            // For example "[b]Tools[/b]" becomes the heading paragraph "Tools".
                            line = line.Replace("[b]", string.Empty);
                            line = line.Replace("[/b]", string.Empty);
                            p4.Style = Application.Current.Resources["SummaryHeading1"] as Style;
                            p4.Inlines.Add(line);
                        }
                        else if (line.Contains("[i]") && line.Contains("[p]"))
                        {
                            // The [p] opening tag is turned into '#' so the line can be split. For
                            // example "[i]Editor[/i][p]2[/p]" becomes "Editor#2", giving the plain
                            // text "Editor" and the marker "2". This branch sets no paragraph
                            // style, so the text uses the default look.
                            line = line.Replace("[i]", string.Empty);
                            line = line.Replace("[/i]", string.Empty);
                            line = line.Replace("[p]", "#");
                            line = line.Replace("[/p]", string.Empty);
                            string tmpStr = line.Split('#')[0];
                            string supp = line.Split('#')[1];
                            p4.Inlines.Add(tmpStr);
                            // During an update refresh the marker is dropped, matching the
                            // references list below, which is also left out in that case.
                            if (!bRefreshUpdate)
                            {
                                p4.Inlines.Add(new Run(supp)
                                {
                                    Style = Application.Current.Resources["SummarySuperscript"] as Style
                                });
                            }
                        }
                        else if (line.Contains("[i]"))
                        {
                            // An [i] line without [p] becomes a whole italic paragraph.
                            line = line.Replace("[i]", string.Empty);
                            line = line.Replace("[/i]", string.Empty);
                            p4.Style = Application.Current.Resources["SummaryItalic"] as Style;
                            p4.Inlines.Add(line);
                        }
                        else if (line.Contains("[x]"))
                        {
                            // [x] lines use the bold style, and [n] lines below use the
                            // SummaryBlank style. Untagged lines keep the default paragraph style.
                            line = line.Replace("[x]", string.Empty);
                            line = line.Replace("[/x]", string.Empty);
                            p4.Style = Application.Current.Resources["SummaryBold"] as Style;
                            p4.Inlines.Add(line);
                        }
                        else if (line.Contains("[n]"))
                        {
                            line = line.Replace("[n]", string.Empty);
                            line = line.Replace("[/n]", string.Empty);
                            p4.Style = Application.Current.Resources["SummaryBlank"] as Style;
                            p4.Inlines.Add(line);
                        }
                        else
                        {
                            p4.Inlines.Add(line);
                        }
                        RtfFlow.Blocks.Add(p4);
                    }
                }
            }

            // print references if they exist
            {
                // The list starts empty, so an update refresh shows no references. If
                // ShowEmptyReferenceHint is set, the heading and path comment are still printed.
                List<string> myList = new List<string>();
                if (bRefreshUpdate == false)
                {
                    myList = DialogConnector.Obj.ReferencedReleases;
                }

                //if we have any releases that are referenced
                //or we have to display an empty hint => print references section
                if (myList.Count > 0 || DialogConnector.Obj.ShowEmptyReferenceHint)
                {
                    // The heading is printed either when there are references or when the empty
                    // hint is requested, so the hint case shows a heading with no names under it.
                    Paragraph p7 = new Paragraph();
                    p7.Style = Application.Current.Resources["SummaryHeading1"] as Style;
                    p7.Inlines.Add(Resources.Summary_OnNavigatedTo_Referenced_Releases);
                    RtfFlow.Blocks.Add(p7);

                    //if we have any releases that are referenced then print them now
                    if (myList.Count > 0)
                    {
                        Paragraph p5 = new Paragraph();
                        p5.Style = Application.Current.Resources["SummaryBold"] as Style;

                        // Every name except the last gets a 1-based superscript number, a
                        // non-breaking space and a trailing ", ". The last name is added after the
                        // loop with the number Count and a trailing space. For example
                        // ["A","B","C"] shows as ¹ A, ² B, ³ C.
                        for (int i = 0; i < myList.Count - 1; i++)
                        {
                            p5.Inlines.Add(new Run(string.Format("{0}{1}", i + 1, "\u00A0"))
                            {
                                Style = Application.Current.Resources["SummarySuperscript"] as Style
                            });
                            p5.Inlines.Add(new Run(myList[i] + ", "));
                        }
                        p5.Inlines.Add(new Run(string.Format("{0}{1}", myList.Count, "\u00A0"))
                        {
                            Style = Application.Current.Resources["SummarySuperscript"] as Style
                        });                    
                        p5.Inlines.Add(new Run(myList[myList.Count - 1] + " "));
                        RtfFlow.Blocks.Add(p5);
                    }

                    // print the reference path comment unless we are in repair mode
                    Paragraph p6 = new Paragraph();
                    p6.Style = Application.Current.Resources["SummaryItalic"] as Style;
                    p6.Margin = new Thickness(12, 2, 0, 10);
                    // In repair mode the paragraph is still added but left empty, which keeps its
                    // margin as spacing.
                    if (DialogConnector.Obj.RunMode != InstallStateEnum.Repair)
                    {
                        p6.Inlines.Add(DialogConnector.Obj.ReleaseReferencePathComment);
                    }

                    RtfFlow.Blocks.Add(p6);
                }
            }

            //if we are in repair mode => print a comment about restoring items
            if (DialogConnector.Obj.RunMode == InstallStateEnum.Repair)
            {
                Paragraph p8 = new Paragraph();
                p8.Style = Application.Current.Resources["SummaryHeading1"] as Style;
                p8.Inlines.Add("Beware");
                RtfFlow.Blocks.Add(p8);

                Paragraph p9 = new Paragraph();
                p9.Style = Application.Current.Resources["SummaryItalic"] as Style;
                p9.Margin = new Thickness(12, 2, 0, 10);
                // The plural item name is lowercased before it is placed into the repair text, and
                // the individual-repair sentence follows in the same paragraph.
                p9.Inlines.Add(string.Format(Resources.Summary_RepairComment_Include, DialogConnector.Obj.ItemNamePlural.ToLower()));
                p9.Inlines.Add(Resources.SummaryRepairComment_Indiv);
                RtfFlow.Blocks.Add(p9);
            }

            // An empty closing paragraph with a 20-unit top margin leaves space below the last
            // section.
            Paragraph p10 = new Paragraph();
            p10.Margin = new Thickness(0, 20, 0, 10);
            p10.Inlines.Add(string.Empty);
            RtfFlow.Blocks.Add(p10);
        }
    }
}
