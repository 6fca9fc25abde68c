-- MaxBlox schema for MariaDB (sql_mode MSSQL,STRICT_ALL_TABLES): every table the code reads or writes.
-- Keys are af_row_id (16 hex digits). Flags are BOOLEAN NOT NULL DEFAULT 0. Audit columns hold text
-- (the code writes DateTime.Now.ToString()). Sequences, sizes and bind ids are INT.

CREATE FUNCTION len(s TEXT) RETURNS INT DETERMINISTIC RETURN char_length(rtrim(s));

-- users, roles, rights, menus
CREATE TABLE sy_usr (
  af_row_id varchar(16) PRIMARY KEY, user_id varchar(50) NOT NULL, user_password varchar(100),
  role_id varchar(50), custodian_id varchar(16),
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_rol (
  af_row_id varchar(16) PRIMARY KEY, role_id varchar(50) NOT NULL, role_name varchar(100),
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_rol_acc (
  af_row_id varchar(16) PRIMARY KEY, role_id varchar(50), menu_id int, is_accessible boolean NOT NULL DEFAULT 0,
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_obj_acc (
  af_row_id varchar(16) PRIMARY KEY, role_id varchar(50), object_id varchar(100),
  [read] boolean NOT NULL DEFAULT 0, [create] boolean NOT NULL DEFAULT 0, edit boolean NOT NULL DEFAULT 0,
  [delete] boolean NOT NULL DEFAULT 0, change_owner boolean NOT NULL DEFAULT 0,
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_mnu (
  af_row_id varchar(16) PRIMARY KEY, menu_id int NOT NULL, menu_name varchar(100), parent_menu_id int,
  pageset_id varchar(100), pageset_url varchar(255), pageset_url_type int, menu_seq int,
  is_active boolean NOT NULL DEFAULT 0,
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

-- binds and lists
CREATE TABLE sy_bnd (
  af_row_id varchar(16) PRIMARY KEY, bind_id int NOT NULL, bind_name varchar(100), bind_table varchar(100),
  bind_parameter varchar(255), bind_value varchar(100), bind_text varchar(100),
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_acr (
  af_row_id varchar(16) PRIMARY KEY, acr_id varchar(50) NOT NULL, acr_name varchar(100),
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

-- column order matters: createDefaultColumns writes mem_id (index 2) and mem_name (index 4) of `select *`
CREATE TABLE sy_acr_mem (
  af_row_id varchar(16) PRIMARY KEY, acr_id varchar(16) NOT NULL, mem_id varchar(255), mem_seq int,
  mem_name varchar(100), mem_value1 varchar(255), mem_value2 varchar(255), mem_value3 varchar(255),
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_var (
  af_row_id varchar(16) PRIMARY KEY, sy_var_name varchar(100) NOT NULL,
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_page_events_advanced (
  af_row_id varchar(16) PRIMARY KEY, function_name varchar(100) NOT NULL,
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

-- objects (p_dobj, p_dobj_att, p_dobj_mas_detail)
CREATE TABLE sy_obj (
  af_row_id varchar(16) PRIMARY KEY, object_id varchar(100) NOT NULL, object_name varchar(255),
  object_table varchar(100), associate_notes boolean NOT NULL DEFAULT 0, is_composite boolean NOT NULL DEFAULT 0,
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_obj_att (
  af_row_id varchar(16) PRIMARY KEY, object_id varchar(16), attrib_id varchar(100), attrib_name varchar(255),
  attrib_description varchar(4000), object_tooltip varchar(255), attrib_data_type varchar(10), attrib_seq int,
  is_primary boolean NOT NULL DEFAULT 0, attrib_size int,
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_obj_mas_detail (
  af_row_id varchar(16) PRIMARY KEY, object_id varchar(16), attrib_id varchar(100), attrib_name varchar(255),
  master_obj varchar(100), display_att varchar(100),
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

-- pages (p_pg, p_pg_ctr, p_pg_evnt, p_pg_key)
CREATE TABLE sy_pg (
  af_row_id varchar(16) PRIMARY KEY, page_id varchar(100) NOT NULL, page_name varchar(255), page_desc varchar(4000),
  page_table_name varchar(100), object_id varchar(100), page_view varchar(50), page_icon varchar(255),
  is_next_step_enabled boolean NOT NULL DEFAULT 0, is_rel_info_enabled boolean NOT NULL DEFAULT 0,
  multiple_recs_page boolean NOT NULL DEFAULT 0, control_per_row int, first_row_caption_only boolean NOT NULL DEFAULT 0,
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_pg_ctr (
  af_row_id varchar(16) PRIMARY KEY, page_id varchar(16), control_id varchar(100), control_name varchar(255),
  control_attrib_id varchar(100), control_attrib_type varchar(10), control_html varchar(10), control_bind_id int,
  control_seq int, input_mask_format varchar(100), default_value varchar(255), section_name varchar(100),
  control_visible boolean NOT NULL DEFAULT 0, read_only boolean NOT NULL DEFAULT 0, is_section boolean NOT NULL DEFAULT 0,
  is_search boolean NOT NULL DEFAULT 0, is_seq_control boolean NOT NULL DEFAULT 0,
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_pg_evnt (
  af_row_id varchar(16) PRIMARY KEY, page_id varchar(16), page_event varchar(10), event_type varchar(10),
  event_function varchar(255), event_ass_cont varchar(255), event_sequence int,
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

-- a detail page's tie to its master: detail table's key_column = master page's table's master_column
CREATE TABLE sy_pg_key (
  af_row_id varchar(16) PRIMARY KEY, page_id varchar(16), key_column varchar(100), master_page_id varchar(100),
  master_column varchar(100),
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

-- page sets (p_pgs, p_pgs_mem, p_pgs_srh, p_pgs_mode, p_pgs_mode_fields)
CREATE TABLE sy_pgs (
  af_row_id varchar(16) PRIMARY KEY, pageset_id varchar(100) NOT NULL, pageset_name varchar(255),
  pageset_template varchar(50),
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_pgs_mem (
  af_row_id varchar(16) PRIMARY KEY, pageset_id varchar(16), page_id varchar(100), page_seq int,
  page_name varchar(255), object_id varchar(100), is_master boolean NOT NULL DEFAULT 0,
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_pgs_srh (
  af_row_id varchar(16) PRIMARY KEY, pageset_id varchar(16), page_id varchar(100), search_seq int,
  search_attrib_id varchar(100), search_attrib_name varchar(255),
  list_flag boolean NOT NULL DEFAULT 0, quick_search boolean NOT NULL DEFAULT 0,
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_pgs_mode (
  af_row_id varchar(16) PRIMARY KEY, pageset_id varchar(16), mode varchar(10),
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

CREATE TABLE sy_pgs_mode_fields (
  af_row_id varchar(16) PRIMARY KEY, mode_id varchar(16), field varchar(100), field_type varchar(20),
  owner_id varchar(16), created_by varchar(16), created_at varchar(40), modified_by varchar(16), modified_at varchar(40));

-- function register
CREATE TABLE my_function (
  af_row_id varchar(16) PRIMARY KEY, fn_name varchar(100) NOT NULL, fn_type varchar(20), fn_code text);

CREATE TABLE my_function_register (
  af_row_id varchar(16) PRIMARY KEY, id int, fr_name varchar(100), fr_desc varchar(255),
  fr_isValidation boolean NOT NULL DEFAULT 0, ft_type varchar(20), fr_selected_fnExp varchar(100), owner_id varchar(16));

-- id = my_function_register.af_row_id
CREATE TABLE my_fn_register_child (
  af_row_id varchar(16) PRIMARY KEY, id varchar(16), param_name varchar(100), param_value varchar(255));
