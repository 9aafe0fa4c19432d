/*
 * Page tree that adds the start page as its own top item and an ExpandableItemTemplate for
 * collapsed items that have children. CreateChildControls wraps the header and footer templates
 * around CreateItemsRecursive. Each recursive call loads one level from PageLoader, wraps it in
 * indent and unindent templates and descends into expanded children until NumberOfLevels is
 * reached, where -1 means no limit. CreateItemTemplateControl picks one template per page by
 * whether it is current, expanded and has children.
 */
using System.Security.Permissions;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;
using EPiServer.Editor;
using EPiServer.Filters;
using EPiServer.Security;
using EPiServer.Web.PageExtensions;
using EPiServer.Web.WebControls;
using Literal=System.Web.UI.WebControls.Literal;

namespace EPiServer.Municipality.Web.UI.WebControls
{
  public class CustomPageTree : PageTree
  {

    private ITemplate _expandableItemTemplate;
    [TemplateContainer(typeof(PageTemplateContainer))]
    public ITemplate ExpandableItemTemplate
    {
      get
      {
        return _expandableItemTemplate;
      }
      set
      {
        _expandableItemTemplate = value;
      }
    }

    protected override void CreateChildControls()
    {
      // With no RootLink, the header and footer templates receive a null page.
      PageData rootPage = PageReference.IsNullOrEmpty(RootLink) ? null : GetPage(RootLink);

      CreateTemplateControl(rootPage, HeaderTemplate, 0, false);
      // An empty path stands for the root level; deeper calls pass a page link string as the path.
      CreateItemsRecursive(1, string.Empty);
      CreateTemplateControl(rootPage, FooterTemplate, 0, false);
    }

    private void CreateItemsRecursive(int level, string path)
    {
      var hierarchicalEnumerable = PageLoader.HierarchicalSelect(path);
      // An empty level, or an unset RootLink, writes nothing, so no indent and unindent pair is
      // emitted.
      if (hierarchicalEnumerable.Pages.Count > 0 && !PageReference.IsNullOrEmpty(RootLink))
      {
        // At the root level the parent is built from RootLink; deeper levels take it from the
        // loaded data.
        PageHierarchyData parentItem = path != string.Empty ? 
          (PageHierarchyData)hierarchicalEnumerable.GetParent() :
          new PageHierarchyData(PageSource.GetPage(RootLink), PageLoader);
        CreateTemplateControl(parentItem.Page, IndentTemplate, level, parentItem.HasChildren);

        // Only the top level gets the extra start page item. It uses SelectedTopTemplate when the
        // current page is the start page and TopTemplate otherwise.
        if (level == 1)
        {
          var startPageData = new PageTemplateContainer(GetPage(PageReference.StartPage), 0, true);
          CreateTemplateControl(parentItem.Page, ItemHeaderTemplate, level, parentItem.HasChildren);

          if (CurrentPage != null && CurrentPage.PageLink.CompareToIgnoreWorkID(PageReference.StartPage))
            startPageData.InstantiateWithFallback(new ITemplate[]
                                                    {
                                                      SelectedTopTemplate
                                                    });
          else
            startPageData.InstantiateWithFallback(new ITemplate[]
                                                    {
                                                      TopTemplate
                                                    });

          Controls.Add(startPageData);
          CreateTemplateControl(parentItem.Page, ItemFooterTemplate, level, parentItem.HasChildren);
        }

        foreach (var pageHierarchyData in hierarchicalEnumerable)
        {
          var page = pageHierarchyData.Page;
          CreateTemplateControl(page, ItemHeaderTemplate, pageHierarchyData.Indent, pageHierarchyData.HasChildren);

          this.CreateItemTemplateControl(page, level, pageHierarchyData.HasChildren, 
               (CurrentPage == null ? PageReference.EmptyReference : CurrentPage.PageLink));

          // A child level is built only when the page has children, is expanded and the limit
          // allows it; e.g. NumberOfLevels 2 stops after level 2.
          if (pageHierarchyData.HasChildren && (NumberOfLevels == -1 || level < NumberOfLevels) && IsExpanded(pageHierarchyData.Page.PageLink)) 
            CreateItemsRecursive(level + 1, page.PageLink.ToString());
          
          CreateTemplateControl(page, ItemFooterTemplate, level, pageHierarchyData.HasChildren);
        }
        CreateTemplateControl(parentItem.Page, UnindentTemplate, level, parentItem.HasChildren);
      }
    }

    private void CreateItemTemplateControl(PageData page, int level, bool hasChildren, PageReference currentPageLink)
    {
      var container = new PageTemplateContainer(page, level, hasChildren);
      // Checks run in order, so a selected, expanded page matches the first branch; top-level
      // pages never use the expandable template.
      if (level == 1)
      {
        if (page.PageLink.CompareToIgnoreWorkID(currentPageLink) && IsExpanded(page.PageLink))
        {
          this.InstantiateSelectedExpandedTopTemplate(container);
        }
        else if (IsExpanded(page.PageLink))
        {
          this.InstantiateExpandedTopTemplate(container);
        }
        else if (page.PageLink.CompareToIgnoreWorkID(currentPageLink))
        {
          this.InstantiateSelectedTopTemplate(container);
        }
        else
        {
          this.InstantiateTopTemplate(container);
        }
      }
      else if (page.PageLink.CompareToIgnoreWorkID(currentPageLink) && IsExpanded(page.PageLink))
      {
        this.InstantiateSelectedExpandedItemTemplate(container);
      }
      else if (IsExpanded(page.PageLink))
      {
        this.InstantiateExpandedItemTemplate(container);
      }
      else if (page.PageLink.CompareToIgnoreWorkID(currentPageLink))
      {
        this.InstantiateSelectedItemTemplate(container);
      }
      else if (hasChildren)
      {
        // Reached only for a page that is neither selected nor expanded but has children.
        this.InstantiateExpandableItemTemplate(container);
      }
      else
      {
        this.InstantiateItemTemplate(container);
      }
      Controls.Add(container);
    }

    protected virtual void InstantiateExpandableItemTemplate(PageTemplateContainer template)
    {
      template.InstantiateWithFallback(new ITemplate[]
                                         {
                                           ExpandableItemTemplate
                                         });
    }
  }
}
