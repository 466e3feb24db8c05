/*
 * Keeps one selected icon among a set of FlipIconTemplate instances. It points every icon's click
 * callback at one shared handler, which moves the selection mark and passes the previous and new
 * icon to the owner's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FlipIconPanelTemplate : MonoBehaviour
{
    private FlipIconTemplate currentSelectIconTemplate;
    public Action<FlipIconTemplate, FlipIconTemplate> SelectAction;

    public void SetData(List<FlipIconTemplate> flipIconTemplates, FlipIconTemplate defaultSelectTemplate, Action<FlipIconTemplate, FlipIconTemplate> selectAction)
    {
        SelectAction = selectAction;

        // Only the default template is marked here; the other icons keep whatever flag state they
        // already have.
        if (defaultSelectTemplate != null)
        {
            currentSelectIconTemplate = defaultSelectTemplate;
            currentSelectIconTemplate.Select();
        }

        foreach (var item in flipIconTemplates)
        {
            item.SetSelectAction(IconTemplateSelectAction);
        }
    }

    private void IconTemplateSelectAction(FlipIconTemplate flipIconTemplate)
    {
        FlipIconTemplate oldTemplate = currentSelectIconTemplate;

        // Clicking the icon that is already selected leaves it marked, but the callback still
        // fires with that template as both arguments.
        if (oldTemplate != null && oldTemplate != flipIconTemplate)
        {
            currentSelectIconTemplate.UnSelect();
        }

        currentSelectIconTemplate = flipIconTemplate;
        currentSelectIconTemplate.Select();
        SelectAction?.Invoke(oldTemplate, flipIconTemplate);
    }
}
