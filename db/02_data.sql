-- MaxBlox system rows: users, roles, menus, rights, binds, lists, the 13 system page sets with their pages
-- and controls, and sample functions / variables / advanced events.
-- Keys are 16 hex digits made from a readable label, left(md5(label),16): in place for the page-set tables,
-- by the UPDATEs at the end elsewhere. Ids fixed by the code (admin, page d552d1a32d3d10f9, lists) are as they are.
SET @admin = 'e51e0327224a2eb9';
SET @icon = 'Images/PageIcons/default.gif';

-- users, roles, menus, rights; a password is kept as '<iterations>:<salt>:<hash>' (PBKDF2 with HMAC-SHA256,
-- base64): admin / admin and user1 / user1
INSERT INTO sy_usr (af_row_id, user_id, user_password, role_id) VALUES
  ('e51e0327224a2eb9', 'admin', '10000:QRLKIrMyR4oDeRcZQSiXdA==:ONe5CZQpct8P2Zl0rHlNByH/9J5dZWFaHTsC3PO8W7o=', 'r_admin'),
  ('usr.user1', 'user1', '10000:lK+ehYbNqkAlQ9iogs9U2w==:m6TGkog/Lgz+PslhS2jEz5EXyJmkc9tPM9sm4WvW9Vs=', 'r_user');
INSERT INTO sy_rol (af_row_id, role_id, role_name) VALUES
  ('rol.r_admin', 'r_admin', 'Administrator'),
  ('rol.r_user', 'r_user', 'User');
INSERT INTO sy_mnu (af_row_id, menu_id, menu_name, parent_menu_id, pageset_id, pageset_url, pageset_url_type, menu_seq, is_active) VALUES
  ('mnu.1', 1, 'Setup', NULL, NULL, NULL, NULL, 1, 1),
  ('mnu.2', 2, 'Page Wizard', 1, 'ps_pageset', 'PageWizard.aspx', 1, 2, 1),
  ('mnu.3', 3, 'Function Register', 1, 'ps_function_register', 'AF_functionRegister.aspx', 1, 3, 1);
INSERT INTO sy_rol_acc (af_row_id, role_id, menu_id, is_accessible) VALUES
  ('racc.r_admin.2', 'r_admin', 2, 1), ('racc.r_admin.3', 'r_admin', 3, 1),
  ('racc.r_user.2', 'r_user', 2, 1), ('racc.r_user.3', 'r_user', 3, 1);
INSERT INTO sy_obj_acc (af_row_id, role_id, object_id, [read], [create], edit, [delete], change_owner) VALUES
  ('oacc.r_admin.pgs', 'r_admin', 'ob_pgs', 1, 1, 1, 1, 1),
  ('oacc.r_admin.fr', 'r_admin', 'ob_function_register', 1, 1, 1, 1, 1),
  ('oacc.r_user.pgs', 'r_user', 'ob_pgs', 1, 1, 1, 1, 0),
  ('oacc.r_user.fr', 'r_user', 'ob_function_register', 1, 1, 1, 1, 0);

-- lists (sy_acr_mem.acr_id = sy_acr.af_row_id)
INSERT INTO sy_acr (af_row_id, acr_id, acr_name) VALUES
  ('0000000000000024', '24', 'Templates'),
  ('0000000000000025', '25', 'Assign values'),
  ('0000000000000035', '35', 'Page icons'),
  ('0000000000000053', '53', 'Control types'),
  ('0000000000000054', '54', 'Data types'),
  ('0000000000000056', '56', 'Page events'),
  ('0000000000000057', '57', 'Event types'),
  ('0000000000000086', '86', 'Input masks'),
  ('cee69885ce44589c', 'default_columns', 'Default columns of a new page'),
  ('a5878586119ae1fa', 'default_menu', 'Default menu of a new page set');
INSERT INTO sy_acr_mem (af_row_id, acr_id, mem_id, mem_seq, mem_name, mem_value1, mem_value3) VALUES
  ('acr.24.default', '0000000000000024', 'default', 1, 'Default', NULL, NULL),
  ('acr.24.tabbed', '0000000000000024', 'tabbed', 2, 'Tabbed', NULL, NULL),
  ('acr.25.true', '0000000000000025', 'True', 1, 'True', NULL, NULL),
  ('acr.25.false', '0000000000000025', 'False', 2, 'False', NULL, NULL),
  ('acr.25.zero', '0000000000000025', '0', 3, 'Zero', NULL, NULL),
  ('acr.35.default', '0000000000000035', 'Images/PageIcons/default.gif', 1, 'Default', NULL, NULL),
  ('acr.35.wizard', '0000000000000035', 'Images/PageIcons/wizard.gif', 2, 'Wizard', NULL, NULL),
  ('acr.35.function', '0000000000000035', 'Images/PageIcons/function.gif', 3, 'Function', NULL, NULL),
  ('acr.53.TB', '0000000000000053', 'TB', 1, 'TextBox', NULL, NULL),
  ('acr.53.CB', '0000000000000053', 'CB', 2, 'CheckBox', NULL, NULL),
  ('acr.53.DD', '0000000000000053', 'DD', 3, 'DropDown', NULL, NULL),
  ('acr.53.DA', '0000000000000053', 'DA', 4, 'Date', NULL, NULL),
  ('acr.53.DT', '0000000000000053', 'DT', 5, 'Date Time', NULL, NULL),
  ('acr.54.TX', '0000000000000054', 'TX', 1, 'Text', NULL, NULL),
  ('acr.54.IN', '0000000000000054', 'IN', 2, 'Integer', NULL, NULL),
  ('acr.54.NU', '0000000000000054', 'NU', 3, 'Number', NULL, NULL),
  ('acr.54.DA', '0000000000000054', 'DA', 4, 'Date', NULL, NULL),
  ('acr.54.DT', '0000000000000054', 'DT', 5, 'Date Time', NULL, NULL),
  ('acr.54.BO', '0000000000000054', 'BO', 6, 'Boolean', NULL, NULL),
  ('acr.56.pl', '0000000000000056', 'pl', 1, 'Page Load', NULL, NULL),
  ('acr.56.pbs', '0000000000000056', 'pbs', 2, 'Before Save', NULL, NULL),
  ('acr.56.pas', '0000000000000056', 'pas', 3, 'After Save', NULL, NULL),
  ('acr.56.pbu', '0000000000000056', 'pbu', 4, 'Before Update', NULL, NULL),
  ('acr.56.pau', '0000000000000056', 'pau', 5, 'After Update', NULL, NULL),
  ('acr.56.pad', '0000000000000056', 'pad', 6, 'Advanced', NULL, NULL),
  ('acr.57.a', '0000000000000057', 'a', 1, 'Action', NULL, NULL),
  ('acr.57.av', '0000000000000057', 'av', 2, 'Assign Value', NULL, NULL),
  ('acr.57.v', '0000000000000057', 'v', 3, 'Validation', NULL, NULL),
  ('acr.57.ad', '0000000000000057', 'ad', 4, 'Advanced', NULL, NULL),
  ('acr.86.date', '0000000000000086', '99/99/9999', 1, 'Date 99/99/9999', NULL, NULL),
  ('acr.86.phone', '0000000000000086', '(999) 999-9999', 2, 'Phone (999) 999-9999', NULL, NULL),
  ('acr.86.zip', '0000000000000086', '99999', 3, 'Zip 99999', NULL, NULL),
  ('dc.owner_id', 'cee69885ce44589c', 'owner_id', 1, 'Owner', NULL, '92'),
  ('dc.created_by', 'cee69885ce44589c', 'created_by', 2, 'Created By', NULL, NULL),
  ('dc.created_at', 'cee69885ce44589c', 'created_at', 3, 'Created At', NULL, NULL),
  ('dc.modified_by', 'cee69885ce44589c', 'modified_by', 4, 'Modified By', NULL, NULL),
  ('dc.modified_at', 'cee69885ce44589c', 'modified_at', 5, 'Modified At', NULL, NULL),
  ('d2cb685b0242bc2e', 'a5878586119ae1fa', 'create_menu', 1, 'Create a menu for a new page set', 'true', NULL),
  ('c4ccf2b1b2bf4c37', 'a5878586119ae1fa', 'parent_menu', 2, 'Parent menu id of that menu', '1', NULL);

-- binds: Select bind_text, bind_value from bind_table [where bind_parameter] order by bind_text
INSERT INTO sy_bnd (af_row_id, bind_id, bind_name, bind_table, bind_parameter, bind_value, bind_text) VALUES
  ('bnd.52', 52, 'Data binds', 'sy_bnd', NULL, 'bind_id', 'bind_name'),
  ('bnd.53', 53, 'Control types', 'sy_acr_mem', 'acr_id = ''0000000000000053''', 'mem_id', 'mem_name'),
  ('bnd.54', 54, 'Data types', 'sy_acr_mem', 'acr_id = ''0000000000000054''', 'mem_id', 'mem_name'),
  ('bnd.55', 55, 'Objects', 'sy_obj', NULL, 'object_id', 'object_name'),
  ('bnd.56', 56, 'Page events', 'sy_acr_mem', 'acr_id = ''0000000000000056''', 'mem_id', 'mem_name'),
  ('bnd.57', 57, 'Event types', 'sy_acr_mem', 'acr_id = ''0000000000000057''', 'mem_id', 'mem_name'),
  ('bnd.86', 86, 'Input masks', 'sy_acr_mem', 'acr_id = ''0000000000000086''', 'mem_id', 'mem_name'),
  ('bnd.92', 92, 'Users', 'sy_usr', NULL, 'af_row_id', 'user_id'),
  ('bnd.5001', 5001, 'Section names', 'sy_pg_ctr', 'section_name <> ''''', 'section_name', 'section_name');

-- the system page sets: one page each, its table and object
CREATE TEMPORARY TABLE t_ps (ps varchar(50), name varchar(100), pg varchar(50), tbl varchar(50), obj varchar(50),
  icon varchar(100), pg_row varchar(16));
INSERT INTO t_ps (ps, name, pg, tbl, obj, icon) VALUES
  ('ps_dobj', 'Objects', 'p_dobj', 'sy_obj', 'ob_dobj', @icon),
  ('ps_dobj_att', 'Object Attributes', 'p_dobj_att', 'sy_obj_att', 'ob_dobj_att', @icon),
  ('ps_dobj_mas_detail', 'Master Fields', 'p_dobj_mas_detail', 'sy_obj_mas_detail', 'ob_dobj_mas_detail', @icon),
  ('ps_page', 'Pages', 'p_pg', 'sy_pg', 'ob_pg', @icon),
  ('ps_pg_ctr', 'Page Controls', 'p_pg_ctr', 'sy_pg_ctr', 'ob_pg_ctr', @icon),
  ('ps_pg_event', 'Page Events', 'p_pg_evnt', 'sy_pg_evnt', 'ob_pg_evnt', @icon),
  ('ps_pg_key', 'Page Keys', 'p_pg_key', 'sy_pg_key', 'ob_pg_key', @icon),
  ('ps_pageset', 'Page Sets', 'p_pgs', 'sy_pgs', 'ob_pgs', 'Images/PageIcons/wizard.gif'),
  ('ps_pgs_mem', 'Page Set Members', 'p_pgs_mem', 'sy_pgs_mem', 'ob_pgs_mem', @icon),
  ('ps_pgs_srh', 'Page Set Search Fields', 'p_pgs_srh', 'sy_pgs_srh', 'ob_pgs_srh', @icon),
  ('pgs_mode', 'Page Set Modes', 'p_pgs_mode', 'sy_pgs_mode', 'ob_pgs_mode', @icon),
  ('pgs_mode_fields', 'Page Set Mode Fields', 'p_pgs_mode_fields', 'sy_pgs_mode_fields', 'ob_pgs_mode_fields', @icon),
  ('ps_function_register', 'Function Register', 'p_function_register', 'my_function_register', 'ob_function_register',
   'Images/PageIcons/function.gif');
UPDATE t_ps SET pg_row = CASE pg WHEN 'p_pg' THEN 'd552d1a32d3d10f9' ELSE left(md5(pg), 16) END;

INSERT INTO sy_pgs (af_row_id, pageset_id, pageset_name, pageset_template) SELECT left(md5(ps), 16), ps, name, 'default' FROM t_ps;
INSERT INTO sy_pgs_mem (af_row_id, pageset_id, page_id, page_seq, page_name, object_id, is_master)
  SELECT left(md5(concat('mem.', ps)), 16), left(md5(ps), 16), pg, 1, name, obj, 1 FROM t_ps;
INSERT INTO sy_obj (af_row_id, object_id, object_name, object_table) SELECT left(md5(obj), 16), obj, name, tbl FROM t_ps;
INSERT INTO sy_pg (af_row_id, page_id, page_name, page_table_name, object_id, page_view, page_icon)
  SELECT pg_row, pg, name, tbl, obj, 'default', icon FROM t_ps;

-- controls: one per column of the page's table; control_id = control_attrib_id = the column.
-- typ: data type (bind 54), html: control type (bind 53), bnd: sy_bnd.bind_id, vis: control_visible
CREATE TEMPORARY TABLE t_ctr (pg varchar(50), id varchar(100), name varchar(100), typ varchar(2), html varchar(2),
  bnd int, seq int, vis boolean, def varchar(100));
-- every page: af_row_id and owner_id; every wizard page also the other audit columns (the default columns)
INSERT INTO t_ctr SELECT pg, 'af_row_id', 'Af Row Id', 'TX', 'TB', NULL, 1, 0, NULL FROM t_ps;
INSERT INTO t_ctr SELECT pg, 'owner_id', 'Owner', 'TX', 'TB', 92, 90, 0, NULL FROM t_ps;
INSERT INTO t_ctr SELECT pg, a.id, a.name, 'TX', 'TB', NULL, a.seq, 0, NULL FROM t_ps CROSS JOIN (
  SELECT 'created_by' id, 'Created By' name, 91 seq UNION ALL SELECT 'created_at', 'Created At', 92
  UNION ALL SELECT 'modified_by', 'Modified By', 93 UNION ALL SELECT 'modified_at', 'Modified At', 94) a
  WHERE pg <> 'p_function_register';
INSERT INTO t_ctr VALUES
  ('p_dobj', 'object_id', 'Object Id', 'TX', 'TB', NULL, 2, 1, NULL),
  ('p_dobj', 'object_name', 'Object Name', 'TX', 'TB', NULL, 3, 1, NULL),
  ('p_dobj', 'object_table', 'Object Table', 'TX', 'TB', NULL, 4, 1, NULL),
  ('p_dobj', 'associate_notes', 'Associate Notes', 'BO', 'CB', NULL, 5, 1, NULL),
  ('p_dobj', 'is_composite', 'Is Composite', 'BO', 'CB', NULL, 6, 1, NULL),

  ('p_dobj_att', 'object_id', 'Object Id', 'TX', 'TB', NULL, 2, 0, NULL),
  ('p_dobj_att', 'attrib_id', 'Attribute Id', 'TX', 'TB', NULL, 3, 1, NULL),
  ('p_dobj_att', 'attrib_name', 'Attribute Name', 'TX', 'TB', NULL, 4, 1, NULL),
  ('p_dobj_att', 'attrib_description', 'Description', 'TX', 'TB', NULL, 5, 1, NULL),
  ('p_dobj_att', 'object_tooltip', 'Tooltip', 'TX', 'TB', NULL, 6, 1, NULL),
  ('p_dobj_att', 'attrib_data_type', 'Data Type', 'TX', 'DD', 54, 7, 1, NULL),
  ('p_dobj_att', 'attrib_seq', 'Sequence', 'IN', 'TB', NULL, 8, 1, NULL),
  ('p_dobj_att', 'is_primary', 'Is Unique', 'BO', 'CB', NULL, 9, 1, NULL),
  ('p_dobj_att', 'attrib_size', 'Size', 'IN', 'TB', NULL, 10, 1, NULL),

  ('p_dobj_mas_detail', 'object_id', 'Object Id', 'TX', 'TB', NULL, 2, 0, NULL),
  ('p_dobj_mas_detail', 'attrib_id', 'Attribute Id', 'TX', 'TB', NULL, 3, 1, NULL),
  ('p_dobj_mas_detail', 'attrib_name', 'Attribute Name', 'TX', 'TB', NULL, 4, 1, NULL),
  ('p_dobj_mas_detail', 'master_obj', 'Master Object', 'TX', 'DD', 55, 5, 1, NULL),
  ('p_dobj_mas_detail', 'display_att', 'Display Attribute', 'TX', 'DD', NULL, 6, 1, NULL),

  ('p_pg', 'page_id', 'Page Id', 'TX', 'TB', NULL, 2, 1, NULL),
  ('p_pg', 'page_name', 'Page Name', 'TX', 'TB', NULL, 3, 1, NULL),
  ('p_pg', 'page_desc', 'Description', 'TX', 'TB', NULL, 4, 1, NULL),
  ('p_pg', 'page_table_name', 'Table Name', 'TX', 'TB', NULL, 5, 1, NULL),
  ('p_pg', 'object_id', 'Object Id', 'TX', 'TB', NULL, 6, 1, NULL),
  ('p_pg', 'page_view', 'Template', 'TX', 'DD', NULL, 7, 1, NULL),
  ('p_pg', 'page_icon', 'Icon', 'TX', 'DD', NULL, 8, 1, @icon),
  ('p_pg', 'is_next_step_enabled', 'Next Step', 'BO', 'CB', NULL, 9, 1, NULL),
  ('p_pg', 'is_rel_info_enabled', 'Related Info', 'BO', 'CB', NULL, 10, 1, NULL),
  ('p_pg', 'multiple_recs_page', 'Multiple Records', 'BO', 'CB', NULL, 11, 1, NULL),
  ('p_pg', 'control_per_row', 'Controls Per Row', 'IN', 'TB', NULL, 12, 1, NULL),
  ('p_pg', 'first_row_caption_only', 'Captions For First Row Only', 'BO', 'CB', NULL, 13, 1, NULL),

  ('p_pg_ctr', 'page_id', 'Page Id', 'TX', 'TB', NULL, 2, 0, NULL),
  ('p_pg_ctr', 'control_id', 'Control Id', 'TX', 'TB', NULL, 3, 1, NULL),
  ('p_pg_ctr', 'control_name', 'Control Name', 'TX', 'TB', NULL, 4, 1, NULL),
  ('p_pg_ctr', 'control_attrib_id', 'Attribute Id', 'TX', 'TB', NULL, 5, 1, NULL),
  ('p_pg_ctr', 'control_attrib_type', 'Data Type', 'TX', 'DD', 54, 6, 1, NULL),
  ('p_pg_ctr', 'control_html', 'Control Type', 'TX', 'DD', 53, 7, 1, NULL),
  ('p_pg_ctr', 'control_bind_id', 'Data Bind', 'IN', 'DD', 52, 8, 1, NULL),
  ('p_pg_ctr', 'control_seq', 'Sequence', 'IN', 'TB', NULL, 9, 1, NULL),
  ('p_pg_ctr', 'input_mask_format', 'Format Mask', 'TX', 'DD', 86, 10, 1, NULL),
  ('p_pg_ctr', 'default_value', 'Default Value', 'TX', 'TB', NULL, 11, 1, NULL),
  ('p_pg_ctr', 'section_name', 'Section Name', 'TX', 'TB', NULL, 12, 1, NULL),
  ('p_pg_ctr', 'control_visible', 'Visible', 'BO', 'CB', NULL, 13, 1, NULL),
  ('p_pg_ctr', 'read_only', 'Read Only', 'BO', 'CB', NULL, 14, 1, NULL),
  ('p_pg_ctr', 'is_section', 'New Section', 'BO', 'CB', NULL, 15, 1, NULL),
  ('p_pg_ctr', 'is_search', 'Search', 'BO', 'CB', NULL, 16, 1, NULL),
  ('p_pg_ctr', 'is_seq_control', 'Sequence Control', 'BO', 'CB', NULL, 17, 1, NULL),

  ('p_pg_evnt', 'page_id', 'Page Id', 'TX', 'TB', NULL, 2, 0, NULL),
  ('p_pg_evnt', 'page_event', 'Event', 'TX', 'DD', 56, 3, 1, NULL),
  ('p_pg_evnt', 'event_type', 'Event Type', 'TX', 'DD', 57, 4, 1, NULL),
  ('p_pg_evnt', 'event_function', 'Function', 'TX', 'DD', NULL, 5, 1, NULL),
  ('p_pg_evnt', 'event_ass_cont', 'Assigned Control', 'TX', 'DD', NULL, 6, 1, NULL),
  ('p_pg_evnt', 'event_sequence', 'Sequence', 'IN', 'TB', NULL, 7, 1, NULL),

  ('p_pg_key', 'page_id', 'Page Id', 'TX', 'TB', NULL, 2, 0, NULL),
  ('p_pg_key', 'key_column', 'Key Column', 'TX', 'TB', NULL, 3, 1, NULL),
  ('p_pg_key', 'master_page_id', 'Master Page', 'TX', 'TB', NULL, 4, 1, NULL),
  ('p_pg_key', 'master_column', 'Master Column', 'TX', 'TB', NULL, 5, 1, NULL),

  ('p_pgs', 'pageset_id', 'Page Set Id', 'TX', 'TB', NULL, 2, 1, NULL),
  ('p_pgs', 'pageset_name', 'Page Set Name', 'TX', 'TB', NULL, 3, 1, NULL),
  ('p_pgs', 'pageset_template', 'Template', 'TX', 'DD', NULL, 4, 1, NULL),

  ('p_pgs_mem', 'pageset_id', 'Page Set Id', 'TX', 'TB', NULL, 2, 0, NULL),
  ('p_pgs_mem', 'page_id', 'Page Id', 'TX', 'TB', NULL, 3, 1, NULL),
  ('p_pgs_mem', 'page_seq', 'Sequence', 'IN', 'TB', NULL, 4, 1, NULL),
  ('p_pgs_mem', 'page_name', 'Page Name', 'TX', 'TB', NULL, 5, 1, NULL),
  ('p_pgs_mem', 'object_id', 'Object Id', 'TX', 'TB', NULL, 6, 1, NULL),
  ('p_pgs_mem', 'is_master', 'Is Master', 'BO', 'CB', NULL, 7, 1, NULL),

  ('p_pgs_srh', 'pageset_id', 'Page Set Id', 'TX', 'TB', NULL, 2, 0, NULL),
  ('p_pgs_srh', 'page_id', 'Page Id', 'TX', 'TB', NULL, 3, 1, NULL),
  ('p_pgs_srh', 'search_seq', 'Sequence', 'IN', 'TB', NULL, 4, 1, NULL),
  ('p_pgs_srh', 'search_attrib_id', 'Attribute Id', 'TX', 'TB', NULL, 5, 1, NULL),
  ('p_pgs_srh', 'search_attrib_name', 'Attribute Name', 'TX', 'TB', NULL, 6, 1, NULL),
  ('p_pgs_srh', 'list_flag', 'Show In List', 'BO', 'CB', NULL, 7, 1, NULL),
  ('p_pgs_srh', 'quick_search', 'Filter', 'BO', 'CB', NULL, 8, 1, NULL),

  ('p_pgs_mode', 'pageset_id', 'Page Set Id', 'TX', 'TB', NULL, 2, 0, NULL),
  ('p_pgs_mode', 'mode', 'Mode', 'TX', 'TB', NULL, 3, 1, NULL),

  ('p_pgs_mode_fields', 'mode_id', 'Mode Id', 'TX', 'TB', NULL, 2, 0, NULL),
  ('p_pgs_mode_fields', 'field', 'Field', 'TX', 'TB', NULL, 3, 1, NULL),
  ('p_pgs_mode_fields', 'field_type', 'Field Type', 'TX', 'TB', NULL, 4, 1, NULL),

  ('p_function_register', 'id', 'Function ID', 'IN', 'TB', NULL, 2, 1, NULL),
  ('p_function_register', 'fr_name', 'Name', 'TX', 'TB', NULL, 3, 1, NULL),
  ('p_function_register', 'fr_desc', 'Description', 'TX', 'TB', NULL, 4, 1, NULL),
  ('p_function_register', 'fr_isValidation', 'Is Validation Function', 'BO', 'CB', NULL, 5, 0, NULL),
  ('p_function_register', 'ft_type', 'Type', 'TX', 'DD', NULL, 6, 1, NULL),
  ('p_function_register', 'fr_selected_fnExp', 'Function', 'TX', 'DD', NULL, 7, 1, NULL);

INSERT INTO sy_pg_ctr (af_row_id, page_id, control_id, control_name, control_attrib_id, control_attrib_type,
  control_html, control_bind_id, control_seq, default_value, control_visible)
  SELECT left(md5(concat(c.pg, '.', c.id)), 16), p.pg_row, c.id, c.name, c.id, c.typ, c.html, c.bnd, c.seq, c.def, c.vis
  FROM t_ctr c JOIN t_ps p ON p.pg = c.pg;

-- the attributes of the objects (sy_obj_att.object_id = sy_obj.af_row_id): one per control of the object's page,
-- as the wizard writes them for an object it makes
INSERT INTO sy_obj_att (af_row_id, object_id, attrib_id, attrib_name, attrib_data_type, attrib_seq)
  SELECT left(md5(concat('att.', c.pg, '.', c.id)), 16), left(md5(p.obj), 16), c.id, c.name, c.typ, c.seq
  FROM t_ctr c JOIN t_ps p ON p.pg = c.pg;

-- detail pages and the master record they belong to (Master.ProcessOperation deletes removed detail rows)
INSERT INTO sy_pg_key (af_row_id, page_id, key_column, master_page_id, master_column)
  SELECT left(md5(concat('key.', k.pg)), 16), p.pg_row, k.col, k.mpg, 'af_row_id' FROM t_ps p JOIN (
    SELECT 'p_dobj_att' pg, 'object_id' col, 'p_dobj' mpg UNION ALL SELECT 'p_dobj_mas_detail', 'object_id', 'p_dobj'
    UNION ALL SELECT 'p_pg_ctr', 'page_id', 'p_pg' UNION ALL SELECT 'p_pg_evnt', 'page_id', 'p_pg'
    UNION ALL SELECT 'p_pg_key', 'page_id', 'p_pg' UNION ALL SELECT 'p_pgs_mem', 'pageset_id', 'p_pgs'
    UNION ALL SELECT 'p_pgs_srh', 'pageset_id', 'p_pgs' UNION ALL SELECT 'p_pgs_mode', 'pageset_id', 'p_pgs'
    UNION ALL SELECT 'p_pgs_mode_fields', 'mode_id', 'p_pgs_mode') k ON k.pg = p.pg;

-- list columns of the two menus' grids
SET @pgs_pageset = left(md5('ps_pageset'), 16), @pgs_fr = left(md5('ps_function_register'), 16);
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_seq, search_attrib_id, search_attrib_name, list_flag, quick_search) VALUES
  ('srh.pgs.1', @pgs_pageset, 'p_pgs', 1, 'pageset_id', 'Page Set Id', 1, 1),
  ('srh.pgs.2', @pgs_pageset, 'p_pgs', 2, 'pageset_name', 'Page Set Name', 1, 1),
  ('srh.fr.1', @pgs_fr, 'p_function_register', 1, 'id', 'Function ID', 1, 0),
  ('srh.fr.2', @pgs_fr, 'p_function_register', 2, 'fr_name', 'Name', 1, 1),
  ('srh.fr.3', @pgs_fr, 'p_function_register', 3, 'ft_type', 'Type', 1, 0);
-- list columns of the other system page sets: their page's visible controls
INSERT INTO sy_pgs_srh (af_row_id, pageset_id, page_id, search_seq, search_attrib_id, search_attrib_name, list_flag, quick_search)
  SELECT left(md5(concat('srh.', c.pg, '.', c.id)), 16), left(md5(p.ps), 16), c.pg, c.seq, c.id, c.name, 1, 0
  FROM t_ctr c JOIN t_ps p ON p.pg = c.pg WHERE c.vis AND p.ps NOT IN ('ps_pageset', 'ps_function_register');

-- functions, registered functions, system variables, advanced events
INSERT INTO my_function (af_row_id, fn_name, fn_type, fn_code) VALUES
  ('fn.CurrentDate', 'CurrentDate', 'Expression', 'Date()'),
  ('fn.AddNumbers', 'AddNumbers', 'Function', 'Function AddNumbers(a, b)\n  AddNumbers = a + b\nEnd Function'),
  ('fn.TrimValue', 'TrimValue', 'Function', 'Sub TrimValue(x)\n  x = Trim(x)\nEnd Sub');
INSERT INTO my_function_register (af_row_id, id, fr_name, fr_desc, fr_isValidation, ft_type, fr_selected_fnExp) VALUES
  ('fr.1000', 1000, 'Add two numbers', 'Adds a and b', 1, 'Function', 'AddNumbers'),
  ('fr.1001', 1001, 'Today', 'The current date', 0, 'Expression', 'CurrentDate');
INSERT INTO my_fn_register_child (af_row_id, id, param_name, param_value) VALUES
  ('frc.1000.a', 'fr.1000', 'a', '1'),
  ('frc.1000.b', 'fr.1000', 'b', '{!CurrentUser}');
INSERT INTO sy_var (af_row_id, sy_var_name) VALUES ('var.CurrentUser', 'CurrentUser'), ('var.CurrentDate', 'CurrentDate');
INSERT INTO sy_page_events_advanced (af_row_id, function_name) VALUES
  ('adv.SendMail', 'SendMail'), ('adv.CopyRecord', 'CopyRecord'), ('adv.Export', 'ExportToExcel');

-- labels -> 16-hex keys (references to them too); system rows belong to the administrator
UPDATE sy_usr SET af_row_id = left(md5(af_row_id), 16) WHERE length(af_row_id) <> 16;
UPDATE sy_rol SET af_row_id = left(md5(af_row_id), 16);
UPDATE sy_mnu SET af_row_id = left(md5(af_row_id), 16);
UPDATE sy_rol_acc SET af_row_id = left(md5(af_row_id), 16);
UPDATE sy_obj_acc SET af_row_id = left(md5(af_row_id), 16);
UPDATE sy_acr_mem SET af_row_id = left(md5(af_row_id), 16) WHERE length(af_row_id) <> 16;
UPDATE sy_bnd SET af_row_id = left(md5(af_row_id), 16);
UPDATE sy_pgs_srh SET af_row_id = left(md5(af_row_id), 16) WHERE length(af_row_id) <> 16;
UPDATE my_function SET af_row_id = left(md5(af_row_id), 16);
UPDATE my_function_register SET af_row_id = left(md5(af_row_id), 16);
UPDATE my_fn_register_child SET af_row_id = left(md5(af_row_id), 16), id = left(md5(id), 16);
UPDATE sy_var SET af_row_id = left(md5(af_row_id), 16);
UPDATE sy_page_events_advanced SET af_row_id = left(md5(af_row_id), 16);

UPDATE sy_usr SET owner_id = @admin;
UPDATE sy_rol SET owner_id = @admin;
UPDATE sy_mnu SET owner_id = @admin;
UPDATE sy_rol_acc SET owner_id = @admin;
UPDATE sy_obj_acc SET owner_id = @admin;
UPDATE sy_acr SET owner_id = @admin;
UPDATE sy_acr_mem SET owner_id = @admin;
UPDATE sy_bnd SET owner_id = @admin;
UPDATE sy_pgs SET owner_id = @admin;
UPDATE sy_pgs_mem SET owner_id = @admin;
UPDATE sy_pgs_srh SET owner_id = @admin;
UPDATE sy_obj SET owner_id = @admin;
UPDATE sy_obj_att SET owner_id = @admin;
UPDATE sy_pg SET owner_id = @admin;
UPDATE sy_pg_ctr SET owner_id = @admin;
UPDATE sy_pg_key SET owner_id = @admin;
UPDATE my_function_register SET owner_id = @admin;
UPDATE sy_var SET owner_id = @admin;
UPDATE sy_page_events_advanced SET owner_id = @admin;
